// Stand-in for Xamarin.Forms.PancakeView's GradientStop and GradientStopCollection.
using System.Collections.ObjectModel;

namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// A colour at an offset (0 to 1) of a PancakeView's background gradient.
    /// </summary>
    public class GradientStop : BindableObject
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(GradientStop), Color.Default);

        public static readonly BindableProperty OffsetProperty =
            BindableProperty.Create(nameof(Offset), typeof(float), typeof(GradientStop), 0f);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public float Offset
        {
            get => (float)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }

    public class GradientStopCollection : ObservableCollection<GradientStop>
    {
    }
}
