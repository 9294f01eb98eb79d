/*
 * Keeps one shared AdditionalInfoInput in a static property that any code can replace.
 */
using BeldaRo.Data.Senders.AdditionalInfoInput;

namespace BeldaRo.Data.Senders
{
    public class GlobaValues
    {
        public static AdditionalInfoInput.AdditionalInfoInput AdditionalInfoInput { get; set; }

    }
}
