// Stand-in for Xamarin.Forms.PancakeView: a ContentView with rounded corners and a gradient background (kept, not drawn).
namespace Xamarin.Forms.PancakeView
{
    public class PancakeView : ContentView
    {
        /// <summary>
        /// The corner radius and the gradient are only stored and nothing clips or paints them,
        /// unlike PancakeView, which draws both.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public static readonly BindableProperty BackgroundGradientStartPointProperty =
            BindableProperty.Create(nameof(BackgroundGradientStartPoint), typeof(Point), typeof(PancakeView), new Point(0, 0));

        public static readonly BindableProperty BackgroundGradientEndPointProperty =
            BindableProperty.Create(nameof(BackgroundGradientEndPoint), typeof(Point), typeof(PancakeView), new Point(1, 0));

        /// <summary>
        /// Never null by default, so XAML can add stops to it directly; empty means no gradient.
        /// </summary>
        public static readonly BindableProperty BackgroundGradientStopsProperty =
            BindableProperty.Create(nameof(BackgroundGradientStops), typeof(GradientStopCollection), typeof(PancakeView),
                defaultValueCreator: bindable => new GradientStopCollection());

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public Point BackgroundGradientStartPoint
        {
            get => (Point)GetValue(BackgroundGradientStartPointProperty);
            set => SetValue(BackgroundGradientStartPointProperty, value);
        }

        public Point BackgroundGradientEndPoint
        {
            get => (Point)GetValue(BackgroundGradientEndPointProperty);
            set => SetValue(BackgroundGradientEndPointProperty, value);
        }

        public GradientStopCollection BackgroundGradientStops
        {
            get => (GradientStopCollection)GetValue(BackgroundGradientStopsProperty);
            set => SetValue(BackgroundGradientStopsProperty, value);
        }
    }
}
