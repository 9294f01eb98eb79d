/*
 * One branch record: id, place name, address, opening hours for weekdays, Saturday and Sunday with
 * labels, and a selection flag.
 */
namespace BeldaRo.Data.Payer
{
    public class BranchDetailOutput
    {
        public int branchId { get; set; }
        public string brPlaceName { get; set; }
        public string brAddress { get; set; }
        public string monFriHours { get; set; }
        public string satHours { get; set; }
        public string sunHours { get; set; }
        public string monFriHoursLabel { get; set; }
        public string satHoursLabel { get; set; }
        public string sunHoursLabel { get; set; }
        public string monFriLabel { get; set; }
        public string satLabel { get; set; }
        public string sunLabel { get; set; }
        /// <summary>
        /// isSelected is ordinary settable state and nothing here excludes it from serialization.
        /// </summary>
        public bool isSelected { get; set; }
    }
}
