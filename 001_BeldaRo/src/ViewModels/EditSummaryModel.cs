namespace BeldaRo.ViewModels
{
    /// <summary>
    /// One editable section of the transfer summary: the page to open and its SummarySectionEnum
    /// number.
    /// </summary>
    public class EditSummaryModel
    {
        public string GoTo { get; set; }
        public int SummarySection { get; set; }
    }
}
