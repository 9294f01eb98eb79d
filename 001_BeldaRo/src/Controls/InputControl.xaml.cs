/*
 * A composite text-input control built on a Grid: it exposes bindable properties for title, icons,
 * checkbox, text, mask and error state, and shows focus and error through the border of its inner
 * frame. Entry focus events run the optional focus commands, then restyle the frame border unless
 * the control is in error state. While the error lasts, the error-state handler owns the border;
 * when the error clears, it restores the style that matches the entry's current focus. Icon-source
 * changes update the matching icon view and hide it when the source is null. A mask change
 * replaces the entry's behaviors with a numeric masked behavior, and completing the entry moves
 * focus to NextViewToFocus when one is set.
 */
using System;
using System.Windows.Input;
using BeldaRo.Behaviors;
using BeldaRo.Effects;
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public partial class InputControl : Grid
    {
        /// <summary>
        /// Border colors set in the constructor: _appleColor marks a focused entry, _charcoalGray40
        /// an unfocused one and _monza the error state.
        /// </summary>
        private readonly Color _appleColor;
        private readonly Color _charcoalGray40;
        private readonly Color _monza;

        /// <summary>
        /// Width used for focused and error borders; an unfocused frame outside error state gets
        /// width 0 instead.
        /// </summary>
        private const float BorderWidth = 3;

        private const string ErrorIcon = "redExclamation";

        private const char MaskSymbol = '#';

        /// <summary>
        /// Executed with a null parameter each time the inner entry loses focus, even in error
        /// state; FocusedCommand works the same way when focus is gained.
        /// </summary>
        public static readonly BindableProperty UnfocusedCommandProperty =
        BindableProperty.Create(nameof(UnfocusedCommand), typeof(ICommand), typeof(InputControl), null);

        public static readonly BindableProperty FocusedCommandProperty =
            BindableProperty.Create(nameof(FocusedCommand), typeof(ICommand), typeof(InputControl), null);

        public static readonly BindableProperty TitleLabelProperty =
            BindableProperty.Create(nameof(TitleLabel), typeof(string), typeof(InputControl), null);

        /// <summary>
        /// Each icon-source property forwards its old and new values to OnIconSourceChanged
        /// together with its own named icon view.
        /// </summary>
        public static readonly BindableProperty TitleIconSourceProperty =
            BindableProperty.Create(nameof(TitleIconSource), typeof(string), typeof(InputControl), null,
                propertyChanged: (b, o, n) =>
                {
                    InputControl control = (InputControl)b;
                    OnIconSourceChanged(control.titleIcon, o, n);
                });

        public static readonly BindableProperty TitleIconPlaceholderProperty =
            BindableProperty.Create(nameof(TitleIconPlaceholder), typeof(string), typeof(InputControl), null);

        public static readonly BindableProperty IsCheckboxVisibleProperty =
            BindableProperty.Create(nameof(IsCheckboxVisible), typeof(bool), typeof(InputControl), false);

        /// <summary>
        /// Two-way, so a change made on the control propagates back to a bound source; Text and
        /// IsErrorState are declared the same way.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(InputControl), false,
                BindingMode.TwoWay);

        public static readonly BindableProperty IsInputEnabledProperty =
            BindableProperty.Create(nameof(IsInputEnabled), typeof(bool), typeof(InputControl), true);

        public static readonly BindableProperty CheckboxLabelProperty =
            BindableProperty.Create(nameof(CheckboxLabel), typeof(string), typeof(InputControl), null);

        public static readonly BindableProperty IsEntryAccessibilityEnabledProperty =
            BindableProperty.Create(nameof(IsEntryAccessibilityEnabled), typeof(bool), typeof(InputControl), true);

        /// <summary>
        /// Declared on this class, so it is a separate bindable property from the HeightRequest
        /// inherited from VisualElement; which one a caller reaches depends on the static type it
        /// uses.
        /// </summary>
        public static readonly BindableProperty HeightRequestProperty =
            BindableProperty.Create(nameof(HeightRequest), typeof(double), typeof(InputControl), 0d);

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(InputControl), null);

        /// <summary>
        /// Defaults to int.MaxValue, which in practice places no limit on length.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(InputControl), int.MaxValue);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(InputControl), null, BindingMode.TwoWay);

        public static readonly BindableProperty RightIconAccessibilityNameProperty =
            BindableProperty.Create(nameof(RightIconAccessibilityName), typeof(string), typeof(InputControl), null);

        public static readonly BindableProperty RightIconIsInAccessibleTreeProperty =
            BindableProperty.Create(nameof(RightIconIsInAccessibleTree), typeof(string), typeof(InputControl), null);

        public static readonly BindableProperty KeyboardProperty =
            BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(InputControl), null);

        public static readonly BindableProperty RightIconTapCommandProperty =
            BindableProperty.Create(nameof(RightIconTapCommand), typeof(ICommand), typeof(InputControl), null);

        public static readonly BindableProperty LeftIconSourceProperty =
            BindableProperty.Create(nameof(LeftIconSource), typeof(string), typeof(InputControl), null,
                propertyChanged: (b, o, n) =>
                {
                    InputControl control = (InputControl)b;
                    OnIconSourceChanged(control.leftIcon, o, n);
                });

        public static readonly BindableProperty RightIconSourceProperty =
            BindableProperty.Create(nameof(RightIconSource), typeof(string), typeof(InputControl), null,
                propertyChanged: (b, o, n) =>
                {
                    InputControl control = (InputControl)b;
                    OnIconSourceChanged(control.rightIcon, o, n);
                });

        /// <summary>
        /// Its changed handler toggles the error label and takes over the frame border while the
        /// value is true.
        /// </summary>
        public static readonly BindableProperty IsErrorStateProperty =
            BindableProperty.Create(nameof(IsErrorState), typeof(bool), typeof(InputControl), false, BindingMode.TwoWay,
                propertyChanged: OnIsErrorStateChanged);

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(InputControl), null);

        /// <summary>
        /// Each change rebuilds the entry's behaviors in OnMaskChanged.
        /// </summary>
        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(InputControl), null, propertyChanged: OnMaskChanged);

        public static readonly BindableProperty IsPasswordProperty =
            BindableProperty.Create(nameof(IsPassword), typeof(bool), typeof(InputControl), false);

        /// <summary>
        /// Focused by OnEntryCompleted; when it is null, completing the entry moves focus nowhere.
        /// </summary>
        public View NextViewToFocus { get; set; }

        /// <summary>
        /// Exposes the inner Entry; OnMaskChanged reaches the entry's behaviors through it.
        /// </summary>
        public Entry Entry => entry;

        public InputControl()
        {
            // Must run before Setup, which subscribes to events on entry and reads the icon views
            // created here.
            InitializeComponent();

            _appleColor = Color.FromHex("#57B04C");
            // In the eight-digit hex form the first byte is alpha, so this gray is partly
            // transparent.
            _charcoalGray40 = Color.FromHex("#6638404a");
            _monza = Color.FromHex("#b00020");

            Setup();
        }

        public ICommand UnfocusedCommand
        {
            get => (ICommand)GetValue(UnfocusedCommandProperty);
            set => SetValue(UnfocusedCommandProperty, value);
        }

        public ICommand FocusedCommand
        {
            get => (ICommand)GetValue(FocusedCommandProperty);
            set => SetValue(FocusedCommandProperty, value);
        }

        public string TitleLabel
        {
            get => (string)GetValue(TitleLabelProperty);
            set => SetValue(TitleLabelProperty, value);
        }

        public string TitleIconSource
        {
            get => (string)GetValue(TitleIconSourceProperty);
            set => SetValue(TitleIconSourceProperty, value);
        }

        public string TitleIconPlaceholder
        {
            get => (string)GetValue(TitleIconPlaceholderProperty);
            set => SetValue(TitleIconPlaceholderProperty, value);
        }

        public bool IsCheckboxVisible
        {
            get => (bool)GetValue(IsCheckboxVisibleProperty);
            set => SetValue(IsCheckboxVisibleProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public bool IsInputEnabled
        {
            get => (bool)GetValue(IsInputEnabledProperty);
            set => SetValue(IsInputEnabledProperty, value);
        }

        public string CheckboxLabel
        {
            get => (string)GetValue(CheckboxLabelProperty);
            set => SetValue(CheckboxLabelProperty, value);
        }

        public bool IsEntryAccessibilityEnabled
        {
            get => (bool)GetValue(IsEntryAccessibilityEnabledProperty);
            set => SetValue(IsEntryAccessibilityEnabledProperty, value);
        }

        public double HeightRequest
        {
            get => (double)GetValue(HeightRequestProperty);
            set => SetValue(HeightRequestProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string RightIconAccessibilityName
        {
            get => (string)GetValue(RightIconAccessibilityNameProperty);
            set => SetValue(RightIconAccessibilityNameProperty, value);
        }

        public string RightIconIsInAccessibleTree
        {
            get => (string)GetValue(RightIconIsInAccessibleTreeProperty);
            set => SetValue(RightIconIsInAccessibleTreeProperty, value);
        }

        public Keyboard Keyboard
        {
            get => (Keyboard)GetValue(KeyboardProperty);
            set => SetValue(KeyboardProperty, value);
        }

        public ICommand RightIconTapCommand
        {
            get => (ICommand)GetValue(RightIconTapCommandProperty);
            set => SetValue(RightIconTapCommandProperty, value);
        }

        public string LeftIconSource
        {
            get => (string)GetValue(LeftIconSourceProperty);
            set => SetValue(LeftIconSourceProperty, value);
        }

        public string RightIconSource
        {
            get => (string)GetValue(RightIconSourceProperty);
            set => SetValue(RightIconSourceProperty, value);
        }

        public bool IsErrorState
        {
            get => (bool)GetValue(IsErrorStateProperty);
            set => SetValue(IsErrorStateProperty, value);
        }

        public string ErrorText
        {
            get => (string)GetValue(ErrorTextProperty);
            set => SetValue(ErrorTextProperty, value);
        }

        public string Mask
        {
            get => (string)GetValue(MaskProperty);
            set => SetValue(MaskProperty, value);
        }

        public bool IsPassword
        {
            get => (bool)GetValue(IsPasswordProperty);
            set => SetValue(IsPasswordProperty, value);
        }

        private void OnEntryUnfocused(object sender, FocusEventArgs e)
        {
            // The command always runs first; error state only skips the border reset, so the error
            // border stays until OnIsErrorStateChanged clears it.
            UnfocusedCommand?.Execute(null);

            if (IsErrorState)
                return;

            ConfigureBorderEffect(_charcoalGray40, false);
        }

        private void OnEntryFocused(object sender, FocusEventArgs e)
        {
            // Mirrors OnEntryUnfocused: the command always runs, and the highlighted border is
            // applied only outside error state.
            FocusedCommand?.Execute(null);

            if (IsErrorState)
                return;

            ConfigureBorderEffect(_appleColor, true);
        }

        /// <summary>
        /// Sets the frame's border color directly and its width through the FrameBorderWidthEffect
        /// attached property. The width is BorderWidth when hasBorder is true and 0 otherwise, so
        /// an unfocused frame keeps its color but shows no border.
        /// </summary>
        private void ConfigureBorderEffect(Color color, bool hasBorder)
        {
            frame.BorderColor = color;

            float borderWidth = hasBorder ? BorderWidth : 0;
            FrameBorderWidthEffect.SetBorderWidth(frame, borderWidth);
        }

        private void Setup()
        {
            entry.Focused += OnEntryFocused;
            entry.Unfocused += OnEntryUnfocused;
            entry.Completed += OnEntryCompleted;

            // Initial visibility follows whatever Source each icon already has; later changes
            // arrive through OnIconSourceChanged.
            leftIcon.IsVisible = leftIcon.Source != null;
            rightIcon.IsVisible = rightIcon.Source != null;
            titleIcon.IsVisible = titleIcon.Source != null;
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
        }

        private void OnEntryCompleted(object sender, EventArgs e)
        {
            // Completed fires when the user finishes input, for example by pressing return on the
            // keyboard.
            NextViewToFocus?.Focus();
        }

        /// <summary>
        /// Handles both CachedImage and Image views; a view that is neither only has its visibility
        /// changed. Only null hides the view, so an empty string leaves the icon visible. For
        /// example, setting RightIconSource to null clears rightIcon's source and hides it.
        /// </summary>
        private static void OnIconSourceChanged(View control, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            var chachedImage = control as FFImageLoading.Forms.CachedImage;
            if (chachedImage != null)
                chachedImage.Source = (string)newValue;

            var image = control as Image;
            if (image != null)
                image.Source = (string)newValue;

            control.IsVisible = newValue != null;
        }

        private static void OnIsErrorStateChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            // Casts are unchecked; the handler is registered only for IsErrorStateProperty on this
            // type, so bindable is always an InputControl holding a bool.
            InputControl inputControl = (InputControl)bindable;
            var isErrorState = (bool)newValue;

            // The error label is visible exactly while the error state is true.
            inputControl.lblError.IsVisible = isErrorState;

            if (isErrorState)
            {
                // The width is first set to 3.01, a value distinct from both 3 and 0, so the
                // following ConfigureBorderEffect call always assigns a width different from the
                // current one.
                FrameBorderWidthEffect.SetBorderWidth(inputControl.frame, BorderWidth + 0.01f);
                inputControl.ConfigureBorderEffect(inputControl._monza, true);
            }
            else
            {
                // Same step with 2.99 before restoring. After it, a focused entry gets _appleColor
                // with width 3, and an unfocused one gets _charcoalGray40 with width 0.
                FrameBorderWidthEffect.SetBorderWidth(inputControl.frame, BorderWidth - 0.01f);

                var IsFocused = inputControl.entry.IsFocused;
                Color borderColor = IsFocused ? inputControl._appleColor : inputControl._charcoalGray40;

                inputControl.ConfigureBorderEffect(borderColor, IsFocused);
            }
        }

        private static void OnMaskChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue)
                return;

            // control.Mask already holds newValue at this point, so reading it through the control
            // gives the new mask.
            InputControl control = (InputControl)bindable;

            // Clears every behavior on the entry, not only an earlier mask behavior, so any other
            // behavior attached to it is removed as well.
            control.Entry.Behaviors.Clear();

            // A null or empty mask leaves the entry with no behaviors, and therefore no masking.
            if (string.IsNullOrEmpty(control.Mask))
                return;

            // IsNumeric is set to true for every mask applied through this property.
            MaskedBehavior maskedBehavior = new MaskedBehavior
            {
                Mask = control.Mask,
                IsNumeric = true
            };

            control.Entry.Behaviors.Add(maskedBehavior);
        }
    }
}
