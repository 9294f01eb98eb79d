/*
 * Attached BorderWidth property for a Frame whose changes attach a FrameBorderWidthEffect routing
 * effect, resolved on each platform by its id.
 */
using System.Linq;

using Xamarin.Forms;

namespace BeldaRo.Effects
{
    public class FrameBorderWidthEffect : RoutingEffect
    {
        public FrameBorderWidthEffect() : base("BeldaRo.FrameBorderWidthEffect")
        {
        }

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.CreateAttached("BorderWidth", typeof(float), typeof(Frame), default(float), BindingMode.OneWay, null, OnBorderWidthChanged);

        public static void SetBorderWidth(BindableObject bindable, float value)
        {
            bindable.SetValue(BorderWidthProperty, value);
        }

        public static float GetBorderWidth(BindableObject bindable)
        {
            return (float)bindable.GetValue(BorderWidthProperty);
        }

        /// <summary>
        /// Ignores anything that is not a Frame; otherwise every change adds a new effect instance
        /// to Effects, alongside any added before.
        /// </summary>
        static void OnBorderWidthChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is Frame view))
                return;

            view.Effects.FirstOrDefault(x => x is FrameBorderWidthEffect);
            view.Effects.Add(new FrameBorderWidthEffect());
        }
    }
}
