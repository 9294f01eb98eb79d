/*
 * ContentView with one bindable value, ImageMargin, which defaults to a zero Thickness; the class
 * only stores it and never reads it itself.
 */
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class ContentErrorView : ContentView
    {
        public static readonly BindableProperty ImageMarginProperty =
            BindableProperty.Create(nameof(ImageMargin), typeof(Thickness), typeof(ContentErrorView), default(Thickness));

        /// <summary>
        /// Space around the error icon.
        /// </summary>
        public Thickness ImageMargin
        {
            get { return (Thickness)GetValue(ImageMarginProperty); }
            set { SetValue(ImageMarginProperty, value); }
        }
    }
}
