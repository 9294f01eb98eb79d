// Stand-in for Plugin.InputKit's CheckBox: a Forms CheckBox with a text and the box styling the app sets.
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    /// <summary>
    /// A check box with a text beside it. A tap toggles IsChecked (two-way); CheckChanged is
    /// raised on every change of IsChecked, also from code.
    /// </summary>
    public class CheckBox : Xamarin.Forms.CheckBox
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(CheckBox));

        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(CheckType), typeof(CheckBox), CheckType.Check);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(CheckBox));

        /// <summary>
        /// These colors, BoxSize, FontFamily and Text are only stored, and the inherited Forms
        /// check box draws none of them, whereas InputKit draws its own box and label with them.
        /// </summary>
        public static readonly BindableProperty IconColorProperty = ColorProp(nameof(IconColor));
        public static readonly BindableProperty BorderColorProperty = ColorProp(nameof(BorderColor));
        public static readonly BindableProperty BoxBackgroundColorProperty = ColorProp(nameof(BoxBackgroundColor));
        public static readonly BindableProperty BoxColorProperty = ColorProp(nameof(BoxColor));
        public static readonly BindableProperty BoxColorUncheckedProperty = ColorProp(nameof(BoxColorUnchecked));
        public static readonly BindableProperty CheckedColorProperty = ColorProp(nameof(CheckedColor));
        public static readonly BindableProperty UnCheckedColorProperty = ColorProp(nameof(UnCheckedColor));

        public static readonly BindableProperty BoxSizeProperty =
            BindableProperty.Create(nameof(BoxSize), typeof(Size), typeof(CheckBox), default(Size));

        /// <summary>
        /// The look of the mark.
        /// </summary>
        public enum CheckType
        {
            /// <summary>
            /// Only Check exists here, while InputKit's CheckType also has other marks such as Box
            /// and Cross.
            /// </summary>
            Check
        }

        public event EventHandler CheckChanged;

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public CheckType Type
        {
            get => (CheckType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public Color IconColor
        {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public Color BoxBackgroundColor
        {
            get => (Color)GetValue(BoxBackgroundColorProperty);
            set => SetValue(BoxBackgroundColorProperty, value);
        }

        public Color BoxColor
        {
            get => (Color)GetValue(BoxColorProperty);
            set => SetValue(BoxColorProperty, value);
        }

        public Color BoxColorUnchecked
        {
            get => (Color)GetValue(BoxColorUncheckedProperty);
            set => SetValue(BoxColorUncheckedProperty, value);
        }

        public Color CheckedColor
        {
            get => (Color)GetValue(CheckedColorProperty);
            set => SetValue(CheckedColorProperty, value);
        }

        public Color UnCheckedColor
        {
            get => (Color)GetValue(UnCheckedColorProperty);
            set => SetValue(UnCheckedColorProperty, value);
        }

        /// <summary>
        /// Width and height of the box ("14,14" in XAML).
        /// </summary>
        public Size BoxSize
        {
            get => (Size)GetValue(BoxSizeProperty);
            set => SetValue(BoxSizeProperty, value);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsCheckedProperty.PropertyName)
            {
                CheckChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        static BindableProperty ColorProp(string name)
        {
            return BindableProperty.Create(name, typeof(Color), typeof(CheckBox), Color.Default);
        }
    }
}
