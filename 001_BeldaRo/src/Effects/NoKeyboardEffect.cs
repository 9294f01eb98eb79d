using Xamarin.Forms;

namespace BeldaRo.Effects
{
    /// <summary>
    /// Marker effect whose id uses the ControlSamples prefix, not BeldaRo.
    /// </summary>
    public class NoKeyboardEffect : RoutingEffect
    {
        public NoKeyboardEffect() : base("ControlSamples.Effects.NoKeyboardEffect")
        {
        }
    }
}
