// Stand-in for XF.Material's MaterialCard: a Frame with an elevation and a shadow colour (not drawn).
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialCard : Frame
    {
        public static readonly BindableProperty ElevationProperty =
            BindableProperty.Create(nameof(Elevation), typeof(double), typeof(MaterialCard), 1d);

        public static readonly BindableProperty ShadowColorProperty =
            BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(MaterialCard), Color.Default);

        public double Elevation
        {
            get => (double)GetValue(ElevationProperty);
            set => SetValue(ElevationProperty, value);
        }

        public Color ShadowColor
        {
            get => (Color)GetValue(ShadowColorProperty);
            set => SetValue(ShadowColorProperty, value);
        }
    }

    /// <summary>
    /// Event data of a selection control (used only as a handler parameter type).
    /// </summary>
    public class SelectedChangedEventArgs : System.EventArgs
    {
    }
}
