/*
 * Routing effect without properties, found on each platform by its id.
 */
using Xamarin.Forms;

namespace BeldaRo.Effects
{
    public class NoBorderEntryEffect : RoutingEffect
    {
        public NoBorderEntryEffect() : base("BeldaRo.NoBorderEntryEffect")
        {
        }
    }
}
