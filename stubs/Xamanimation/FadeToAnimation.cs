// Stand-in for Xamanimation's FadeToAnimation and BeginAnimation: the fade is applied at once.
using Xamarin.Forms;

namespace Xamanimation
{
    /// <summary>
    /// Fades Target to Opacity; on a text screen the new opacity is set at once.
    /// </summary>
    public class FadeToAnimation
    {
        public VisualElement Target { get; set; }

        /// <summary>
        /// Milliseconds, as text (e.g. "800").
        /// </summary>
        public string Duration { get; set; }

        public double Opacity { get; set; }

        public void Begin()
        {
            if (Target != null)
            {
                Target.Opacity = Opacity;
            }
        }
    }

    /// <summary>
    /// Trigger action that runs Animation.
    /// </summary>
    public class BeginAnimation : TriggerAction<VisualElement>
    {
        public FadeToAnimation Animation { get; set; }

        protected override void Invoke(VisualElement sender)
        {
            Animation?.Begin();
        }
    }
}
