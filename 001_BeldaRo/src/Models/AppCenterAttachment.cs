namespace BeldaRo.Models
{
    /// <summary>
    /// The context attached, as JSON, to an error report: the transfer and the agent it belongs to.
    /// </summary>
    public class AppCenterAttachment
    {
        public string PreparationId { get; set; }
        public string WebAgentUserId { get; set; }
    }
}
