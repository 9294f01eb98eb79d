/*
 * Frame subclass carrying three extra bindable values. Like those on CustomEntry, they only store
 * state with no callbacks, and none of them changes inherited Frame properties such as BorderColor
 * or HasShadow.
 */
using Xamarin.Forms;

namespace BeldaRo.CustomForms
{
    public class CustomFrame : Frame
    {
        /// <summary>
        /// Defaults to 1, unlike CustomEntry.BorderThickness, which defaults to 0.
        /// </summary>
        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(CustomFrame), 1);

        public static readonly BindableProperty ShadowColorProperty =
            BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(CustomFrame), Color.Black);

        public static readonly BindableProperty IsVisibleMessageErrorProperty =
            BindableProperty.Create(nameof(IsVisibleMessageError), typeof(bool), typeof(CustomFrame), false);

        public int BorderThickness
        {
            get { return (int)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public Color ShadowColor
        {
            get { return (Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }

        public bool IsVisibleMessageError
        {
            get { return (bool)GetValue(IsVisibleMessageErrorProperty); }
            set { SetValue(IsVisibleMessageErrorProperty, value); }
        }
    }
}
