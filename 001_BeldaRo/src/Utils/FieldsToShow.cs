/*
 * Holds on/off flags for which form fields to show and which to require; every flag starts false
 * except ShowStateCityZip, which starts true until a caller sets it otherwise.
 */
namespace BeldaRo.Utils
{
    public class FieldsToShow
    {
        public bool ShowCPF { get; set; }
        public bool ShowPhone { get; set; }
        public bool ShowAddress { get; set; }
        public bool ShowState { get; set; }
        public bool ShowCity { get; set; }
        public bool ShowZip { get; set; }
        public bool ShowTypeId { get; set; }
        public bool ShowTypeNumber { get; set; }
        public bool ShowP1 { get; set; }
        public bool ShowP2 { get; set; }
        public bool ShowStateCityZip { get; set; } = true;
        public bool RequireCPF { get; set; }
        public bool RequireBeneficiaryIDInfo { get; set; }
    }
}
