/*
 * Shapes a validation-error response body: a top-level message plus, per input field, a list of
 * error codes. Property names match the payload's keys exactly as they appear, with no attribute
 * mapping between them.
 */
using System.Collections.Generic;

namespace BeldaRo.Data.Error
{
    public class ErrorOutput
    {
        public string message { get; set; }
        /// <summary>
        /// A field absent from the payload keeps its default of null, not an empty list, so callers
        /// must check each list before reading it.
        /// </summary>
        public Errors errors { get; set; }
    }

    /// <summary>
    /// Only the field names declared here can be stored; any other key in an errors object has no
    /// place in this type.
    /// </summary>
    public class Errors
    {
        public List<string> newPassword { get; set; }
        public List<string> fullName { get; set; }
        public List<string> firstName { get; set; }
        public List<string> last1 { get; set; }
        public List<string> last2 { get; set; }
        public List<string> verificationCode { get; set; }
        public List<string> idType { get; set; }
        public List<string> idNumber { get; set; }
        public List<string> idTypeDescription { get; set; }
        public List<string> idCountry { get; set; }
        public List<string> idState { get; set; } 
        public List<string> idExpirationDate { get; set; }
        public List<string> ssn { get; set; }
        public List<string> isPhotoIdAvailable { get; set; }
        public List<string> identificationImages { get; set; }
        public List<string> fieldId { get; set; }
        public List<string> isIncomeVerificationAvailable { get; set; }
        public List<string> incomeTypeId { get; set; }
        public List<string> incomeVerificationImages { get; set; }
        public List<string> recordId { get; set; }
        public List<string> bankAccount { get; set; }
        public List<string> transactionId { get; set; }
    }
}
