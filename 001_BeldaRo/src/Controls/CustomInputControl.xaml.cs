/*
 * Builds a text entry with a title, an optional checkbox, an error label and a colored border that
 * tracks focus and error state. Bindable properties expose the values to XAML bindings. The
 * constructor loads the XAML and then subscribes to the entry's focus events. Focus handlers and
 * the HasError change callback both write EntryText.BorderColor from application resources, and an
 * active error keeps its red border until HasError is cleared.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.CustomForms;

namespace BeldaRo.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomInputControl : Grid
    {
        /// <summary>
        /// These three colors are assigned once in the constructor; the border code below reads its
        /// colors from Application.Current.Resources rather than from these fields.
        /// </summary>
        private readonly Color _appleColor;
        private readonly Color _charcoalGray40;
        private readonly Color _monza;

        #region Stylying Constants

        private const float BorderWidht = 2f;
        private const string ErrorIcon = "redExclamation";

        #endregion

        #region BindableProperties

        /// <summary>
        /// Run with a null parameter each time the inner entry loses focus, before the border color
        /// is reset.
        /// </summary>
        public static readonly BindableProperty UnfocusedCommandProperty = BindableProperty.Create(
            nameof(UnfocusedCommand),
            typeof(ICommand),
            typeof(InputControl),
            null);

        public static readonly BindableProperty FocusedCommandProperty = BindableProperty.Create(
            nameof(FocusedCommand),
            typeof(ICommand),
            typeof(InputControl),
            null);

        public static readonly BindableProperty TitleLabelProperty = BindableProperty.Create(
            nameof(TitleLabel),
            typeof(string),
            typeof(InputControl),
            null);

        public static readonly BindableProperty IsCheckboxVisibleProperty = BindableProperty.Create(
            nameof(IsCheckboxVisible),
            typeof(bool),
            typeof(InputControl),
            false);

        /// <summary>
        /// TwoWay, so toggling the checkbox writes the new value back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            nameof(IsChecked),
            typeof(bool),
            typeof(InputControl),
            false,
            BindingMode.TwoWay);

        public static readonly BindableProperty IsInputEnabledProperty = BindableProperty.Create(
            nameof(IsInputEnabled),
            typeof(bool),
            typeof(InputControl),
            true);

        public static readonly BindableProperty CheckboxLabelProperty = BindableProperty.Create(
            nameof(CheckboxLabel),
            typeof(string),
            typeof(InputControl),
            null);
        
        /// <summary>
        /// Reuses VisualElement's own property, so the HeightRequest wrapper below reads and writes
        /// the same stored value the layout system uses.
        /// </summary>
        public static readonly BindableProperty HeightRequestProperty = VisualElement.HeightRequestProperty;

        public static readonly BindableProperty PlaceholderProperty =
               BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputControl), null);

        /// <summary>
        /// With the default of Int32.MaxValue, no practical length limit applies until a binding
        /// sets one.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(InputControl), Int32.MaxValue);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(InputControl), null, BindingMode.TwoWay);

        /// <summary>
        /// TwoWay so the control and its source can both set it; each change runs
        /// OnIsErrorStateChanged, which shows or hides the error label and recolors the border.
        /// </summary>
        public static readonly BindableProperty HasErrorProperty =
               BindableProperty.Create(nameof(HasError), typeof(bool), typeof(InputControl), false, BindingMode.TwoWay, propertyChanged: OnIsErrorStateChanged);

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(InputControl), null);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(InputControl), false);

        public ICommand UnfocusedCommand
        {
            get { return (ICommand)GetValue(UnfocusedCommandProperty); }
            set { SetValue(UnfocusedCommandProperty, value); }
        }

        public ICommand FocusedCommand
        {
            get { return (ICommand)GetValue(FocusedCommandProperty); }
            set { SetValue(FocusedCommandProperty, value); }
        }

        public string TitleLabel
        {
            get { return (string)GetValue(TitleLabelProperty); }
            set { SetValue(TitleLabelProperty, value); }
        }

        public bool IsCheckboxVisible
        {
            get { return (bool)GetValue(IsCheckboxVisibleProperty); }
            set { SetValue(IsCheckboxVisibleProperty, value); }
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public bool IsInputEnabled
        {
            get { return (bool)GetValue(IsInputEnabledProperty); }
            set { SetValue(IsInputEnabledProperty, value); }
        }

        public string CheckboxLabel
        {
            get { return (string)GetValue(CheckboxLabelProperty); }
            set { SetValue(CheckboxLabelProperty, value); }
        }

        public double HeightRequest
        {
            get { return (double)GetValue(HeightRequestProperty); }
            set { SetValue(HeightRequestProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public bool IsPassword
        {
            get { return (bool)GetValue(IsPasswordProperty); }
            set { SetValue(IsPasswordProperty, value); }
        }

        /// <summary>
        /// InitializeComponent must run before Setup, because Setup subscribes to EntryText, which
        /// exists only once the XAML has been loaded.
        /// </summary>
        public CustomInputControl()
        {
            InitializeComponent();

            _appleColor = Color.FromHex("#57B04C");
            _charcoalGray40 = Color.FromHex("#6638404a");
            _monza = Color.FromHex("#b00020");

            Setup();
        }

        public int CornerRadius
        {
            get { return (int)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        public int BorderThickness
        {
            get
            {
                return (int)GetValue(BorderThicknessProperty);
            }
            set
            {
                SetValue(BorderThicknessProperty, value);
            }
        }

        public Color BorderColor
        {
            get
            {
                return (Color)GetValue(BorderColorProperty);
            }
            set
            {
                SetValue(BorderColorProperty, value);
            }
        }

        /// <summary>
        /// Unlike the properties above, these static fields are not readonly; their defaults are 0,
        /// 0 and Color.Transparent.
        /// </summary>
        public static BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(int), typeof(InputControl), 0);

        public static BindableProperty BorderThicknessProperty = BindableProperty.Create(nameof(BorderThickness), typeof(int), typeof(InputControl), 0);

        public static BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(InputControl), Color.Transparent);
        #endregion

        /// <summary>
        /// Runs the bound command first, then restores the neutral border. While HasError is true
        /// it returns early, so losing focus never replaces the error border.
        /// </summary>
        private void OnEntryUnfocused(object sender, FocusEventArgs e)
        {
            UnfocusedCommand?.Execute(null);

            if (HasError)
                return;
            
            // The ResourceDictionary indexer throws KeyNotFoundException if the application
            // resources have no entry with this key.
            EntryText.BorderColor = (Color)Application.Current.Resources["CharcoalGray40"];
        }

        /// <summary>
        /// Mirrors OnEntryUnfocused: the command runs on every focus, but the focus border color is
        /// applied only when no error is showing.
        /// </summary>
        private void OnEntryFocused(object sender, FocusEventArgs e)
        {
            FocusedCommand?.Execute(null);

            if (HasError)
                return;

            EntryText.BorderColor = (Color) Application.Current.Resources["FunGreen"];
        }

        /// <summary>
        /// Called only from the constructor, so each handler is attached once per control. No
        /// matching unsubscribe appears in this class.
        /// </summary>
        private void Setup()
        {
            EntryText.Focused += OnEntryFocused;
            EntryText.Unfocused += OnEntryUnfocused;
        }
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        /// <summary>
        /// Casts newValue to string before assigning it to Source, so a non-string value throws
        /// InvalidCastException. The first check compares object references, so only identical
        /// instances, or two nulls, return early. The last line sets IsVisible to true only when
        /// newValue is null.
        /// </summary>
        private static void OnIconSourceChanged(View control, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            if (control is FFImageLoading.Forms.CachedImage cached)
                cached.Source = (string) newValue;

            if (control is Image image)
                image.Source = (string)newValue;

            control.IsVisible = newValue == null;
           
        }

        /// <summary>
        /// Keeps the border consistent with focus whenever the error state changes. Setting
        /// HasError to true shows ErrorLabel and applies the Monza border. Clearing it hides the
        /// label and picks the color the focus handlers would have chosen.
        /// </summary>
        private static void OnIsErrorStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            // The direct cast assumes the callback is only raised on a CustomInputControl; any
            // other bindable object would throw InvalidCastException here.
            CustomInputControl input = (CustomInputControl)bindable;

            var value = (bool)newValue;
            input.ErrorLabel.IsVisible = value;
            if (value)
            {
                input.EntryText.BorderColor = (Color)Application.Current.Resources["Monza"];
            }
            else
            {
                // Example: if the error clears while the user is still typing, IsFocused is true
                // and the border turns FunGreen; if it clears after the entry lost focus, it
                // returns to CharcoalGray40.
                var backgroundColor = input.EntryText.IsFocused ? (Color)Application.Current.Resources["FunGreen"] : (Color)Application.Current.Resources["CharcoalGray40"];
                input.EntryText.BorderColor = backgroundColor;

            }

        }



    }
}
