/*
 * Extends Entry with bindable state that pages set in XAML or through bindings. Every property is
 * a plain BindableProperty wrapper with no change callback and no validation, so setting one never
 * alters another property or any inherited Entry property; whatever reads these values must do so
 * itself. The nameof in each Create call keeps the registered name equal to the CLR name, which is
 * what XAML and bindings use. The getters cast straight to the declared type, so a value stored
 * through SetValue must already have that type.
 */
using Xamarin.Forms;

namespace BeldaRo.CustomForms
{
    /// <summary>
    /// Entry with a coloured rounded border; the other properties are the labels, icon and
    /// states that the pages set on it.
    /// </summary>
    public class CustomEntry : Entry
    {
        /// <summary>
        /// BorderColor starts Gray while BorderThickness and CornerRadius start at 0, so a page
        /// that sets only thickness and radius still gets a colour.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Gray);

        public static readonly BindableProperty BorderThicknessProperty =
            BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(CustomEntry), 0);

        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(CustomEntry), 0);

        public static readonly BindableProperty LabelTextProperty =
            BindableProperty.Create(nameof(LabelText), typeof(string), typeof(CustomEntry), null);

        /// <summary>
        /// Distinct from the inherited Entry.Placeholder; setting it does not fill the base
        /// placeholder.
        /// </summary>
        public static readonly BindableProperty PlaceholderTextProperty =
            BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(CustomEntry), null);

        public static readonly BindableProperty ImageIconProperty =
            BindableProperty.Create(nameof(ImageIcon), typeof(ImageSource), typeof(CustomEntry), null);

        /// <summary>
        /// CursorVisible and IsCursorVisible are two independent properties, both true by default,
        /// and setting one leaves the other unchanged.
        /// </summary>
        public static readonly BindableProperty CursorVisibleProperty =
            BindableProperty.Create(nameof(CursorVisible), typeof(bool), typeof(CustomEntry), true);

        public static readonly BindableProperty IsCursorVisibleProperty =
            BindableProperty.Create(nameof(IsCursorVisible), typeof(bool), typeof(CustomEntry), true);

        /// <summary>
        /// A new entry starts with IsValid true and IsVisibleMessageError false, which is valid
        /// with no error shown until a page changes them.
        /// </summary>
        public static readonly BindableProperty IsVisibleMessageErrorProperty =
            BindableProperty.Create(nameof(IsVisibleMessageError), typeof(bool), typeof(CustomEntry), false);

        /// <summary>
        /// IsPasswordChar and IsEyeVisible are separate from the inherited Entry.IsPassword, and
        /// nothing here copies one into the other.
        /// </summary>
        public static readonly BindableProperty IsPasswordCharProperty =
            BindableProperty.Create(nameof(IsPasswordChar), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty IsEyeVisibleProperty =
            BindableProperty.Create(nameof(IsEyeVisible), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(CustomEntry), true);

        /// <summary>
        /// Defaults to 0, so every entry left unset shares the index 0.
        /// </summary>
        public static readonly BindableProperty FocusTypeProperty =
            BindableProperty.Create(nameof(FocusType), typeof(int), typeof(CustomEntry), 0);

        /// <summary>
        /// A free string rather than an enum, so a misspelt value is stored as it is without any
        /// error.
        /// </summary>
        public static readonly BindableProperty InputTypeProperty =
            BindableProperty.Create(nameof(InputType), typeof(string), typeof(CustomEntry), "Default");

        /// <summary>
        /// Held as a string rather than a number, and null by default.
        /// </summary>
        public static readonly BindableProperty SizeLabelCustomProperty =
            BindableProperty.Create(nameof(SizeLabelCustom), typeof(string), typeof(CustomEntry), null);

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public int BorderThickness
        {
            get { return (int)GetValue(BorderThicknessProperty); }
            set { SetValue(BorderThicknessProperty, value); }
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
            set { SetValue(LabelTextProperty, value); }
        }

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public ImageSource ImageIcon
        {
            get { return (ImageSource)GetValue(ImageIconProperty); }
            set { SetValue(ImageIconProperty, value); }
        }

        public bool CursorVisible
        {
            get { return (bool)GetValue(CursorVisibleProperty); }
            set { SetValue(CursorVisibleProperty, value); }
        }

        public bool IsCursorVisible
        {
            get { return (bool)GetValue(IsCursorVisibleProperty); }
            set { SetValue(IsCursorVisibleProperty, value); }
        }

        public bool IsVisibleMessageError
        {
            get { return (bool)GetValue(IsVisibleMessageErrorProperty); }
            set { SetValue(IsVisibleMessageErrorProperty, value); }
        }

        public bool IsPasswordChar
        {
            get { return (bool)GetValue(IsPasswordCharProperty); }
            set { SetValue(IsPasswordCharProperty, value); }
        }

        public bool IsEyeVisible
        {
            get { return (bool)GetValue(IsEyeVisibleProperty); }
            set { SetValue(IsEyeVisibleProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        /// <summary>
        /// Which field of the page this entry is, for moving the focus on.
        /// </summary>
        public int FocusType
        {
            get { return (int)GetValue(FocusTypeProperty); }
            set { SetValue(FocusTypeProperty, value); }
        }

        /// <summary>
        /// Keyboard kind, e.g. "Default" or "NumericKeyboard".
        /// </summary>
        public string InputType
        {
            get { return (string)GetValue(InputTypeProperty); }
            set { SetValue(InputTypeProperty, value); }
        }

        public string SizeLabelCustom
        {
            get { return (string)GetValue(SizeLabelCustomProperty); }
            set { SetValue(SizeLabelCustomProperty, value); }
        }
    }
}
