/*
 * Extends the Xamarin.Forms Frame with bindable settings for a drop shadow (blur, opacity, color,
 * offsets), a border (width, color) and which corners are rounded. Each CLR property is a thin
 * wrapper that reads or writes its static BindableProperty, so values can come from XAML, styles
 * or bindings. The class only stores these values; drawing them is left to whatever code reads the
 * properties.
 */
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class ShadowFrame : Frame
    {
        public ShadowFrame()
        {
            // The built-in Frame shadow is turned off only when the runtime platform string equals
            // "iOS" and stays on everywhere else.
            HasShadow = Device.RuntimePlatform != "iOS";
        }

        public float BorderWidth
        {
            // The getter casts straight to float, the type BorderWidthProperty is registered with,
            // unlike the double and int types of the shadow properties.
            get { return (float)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }

        public double Blur
        {
            get { return (double)GetValue(BlurProperty); }
            set { SetValue(BlurProperty, value); }
        }

        public double ShadowAlpha
        {
            get { return (double)GetValue(ShadowAlphaProperty); }
            set { SetValue(ShadowAlphaProperty, value); }
        }

        public Color ShadowColor
        {
            get { return (Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }

        public int HorizontalOffset
        {
            get { return (int)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public int VerticalOffset
        {
            get { return (int)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Holds a CornerRadiusSetting choice for which corners to round; it defaults to
        /// AllCorners.
        /// </summary>
        public CornerRadiusSetting RoundedCorners
        {
            get { return (CornerRadiusSetting)GetValue(RoundedCornersProperty); }
            set { SetValue(RoundedCornersProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        /// <summary>
        /// Every property here is registered with BindingMode.TwoWay as its default, so a binding
        /// with no explicit mode writes changes back to its source.
        /// </summary>
        public static BindableProperty BlurProperty =
            BindableProperty.Create("Blur", typeof(double), typeof(ShadowFrame), 1.0, BindingMode.TwoWay);

        public static BindableProperty ShadowAlphaProperty =
            BindableProperty.Create("ShadowAlpha", typeof(double), typeof(ShadowFrame), 1.0, BindingMode.TwoWay);

        public static BindableProperty ShadowColorProperty =
            BindableProperty.Create("ShadowColor", typeof(Color), typeof(ShadowFrame), Color.Black, BindingMode.TwoWay);

        public static BindableProperty HorizontalOffsetProperty =
            BindableProperty.Create("HorizontalOffset", typeof(int), typeof(ShadowFrame), 0, BindingMode.TwoWay);

        public static BindableProperty VerticalOffsetProperty =
            BindableProperty.Create("VerticalOffset", typeof(int), typeof(ShadowFrame), 0, BindingMode.TwoWay);

        /// <summary>
        /// Defaults to a border one unit wide, which is drawn in white unless BorderColor is set.
        /// </summary>
        public static BindableProperty BorderWidthProperty =
            BindableProperty.Create("BorderWidth", typeof(float), typeof(ShadowFrame), 1f, BindingMode.TwoWay);

        public static readonly BindableProperty RoundedCornersProperty =
            BindableProperty.Create("RoundedCorners", typeof(CornerRadiusSetting), typeof(ShadowFrame), CornerRadiusSetting.AllCorners, BindingMode.TwoWay);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(ShadowFrame), Color.White, BindingMode.TwoWay);
    }
}
