/*
 * Wraps a button in a Xamarin.Forms content view whose look and enabled state come from bindable
 * properties. Clicks become NextClicked or BackClicked by comparing the button's text with two
 * localized resource strings. The property-changed callbacks reach into the view's Content, which
 * they expect to be a Grid holding a Button, so they only have an effect after InitializeComponent
 * has built that tree. Exceptions in the background callback and the click handler are reported to
 * App Center Crashes rather than rethrown.
 */
using Microsoft.AppCenter.Crashes;
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Controls
{
    public partial class NavigationButton : ContentView
    {
        #region BindableProperties

        /// <summary>
        /// Defaults to White, and the change callback only acts when the new value is Green, so
        /// switching away from Green later leaves the inner button's text white.
        /// </summary>
        public static readonly BindableProperty BackgroundSettingProperty =
            BindableProperty.Create(nameof(BackgroundSetting), typeof(ButtonBackgroundSetting), typeof(NavigationButton), ButtonBackgroundSetting.White, BindingMode.TwoWay, null, OnBackgroundSettingChanged);

        public static readonly BindableProperty IsLoadingProperty =
            BindableProperty.Create(nameof(IsLoading), typeof(bool), typeof(NavigationButton), false, BindingMode.TwoWay);

        /// <summary>
        /// This field and the IsEnabled property hide the members VisualElement already has, so the
        /// change callback copies each new value into the inherited VisualElement.IsEnabled to make
        /// it take effect.
        /// </summary>
        public static readonly BindableProperty IsEnabledProperty =
            BindableProperty.Create(nameof(IsEnabled), typeof(bool), typeof(NavigationButton), true, BindingMode.TwoWay, null, OnIsEnabledChanged);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(NavigationButton), "", BindingMode.OneWay);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(NavigationButton), null, BindingMode.TwoWay);

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(NavigationButton), null, BindingMode.TwoWay);



        public static readonly BindableProperty PaddingInsideButtonProperty =
            BindableProperty.Create(nameof(PaddingInsideButton), typeof(Thickness), typeof(NavigationButton), new Thickness(0), BindingMode.TwoWay);

        public static readonly BindableProperty CornerRadiusButtonProperty =
            BindableProperty.Create(nameof(CornerRadiusButton), typeof(int), typeof(NavigationButton), 8, BindingMode.TwoWay);



        public ButtonBackgroundSetting BackgroundSetting
        {
            get { return (ButtonBackgroundSetting)GetValue(BackgroundSettingProperty); }
            set { SetValue(BackgroundSettingProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        public bool IsEnabled
        {
            get { return (bool)GetValue(IsEnabledProperty); }
            set { SetValue(IsEnabledProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return (object)GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        public Thickness PaddingInsideButton
        {
            get { return (Thickness)GetValue(PaddingInsideButtonProperty); }
            set { SetValue(PaddingInsideButtonProperty, value); }
        }

        public int CornerRadiusButton
        {
            get { return (int)GetValue(CornerRadiusButtonProperty); }
            set { SetValue(CornerRadiusButtonProperty, value); }
        }

        #endregion BindableProperties

        #region Event Handlers

        public event EventHandler NextClicked;

        public event EventHandler BackClicked;

        /// <summary>
        /// Reads the view's Content as a Grid and takes the first Button among its children. If
        /// Content is not a Grid, the chained access throws and the catch only reports the
        /// exception.
        /// </summary>
        private static void OnBackgroundSettingChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var mybindable = bindable as VisualElement;
                if (!(mybindable is null))
                {
                    // FirstOrDefault returns null when the Grid has no Button, and the null check
                    // that follows then skips the color change.
                    var buttonInLoad = ((mybindable as ContentView).Content as Grid).Children.FirstOrDefault(x => x is Button) as Button;
                    if (!(buttonInLoad is null))
                        if ((ButtonBackgroundSetting)newValue == ButtonBackgroundSetting.Green)
                            buttonInLoad.TextColor = Color.White;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        /// <summary>
        /// Casting mybindable to VisualElement makes the assignment call the base IsEnabled rather
        /// than this class's hiding property, so the callback does not trigger itself again.
        /// </summary>
        private static void OnIsEnabledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var mybindable = bindable as VisualElement;
            if (!(mybindable is null))
                mybindable.IsEnabled = (bool)newValue;
        }

        #endregion Event Handlers

        #region Commands

        /// <summary>
        /// Both strings are upper-cased before comparing, so text "NEXT" matches a resource "Next".
        /// The Next resource is tested first, so if both resources upper-case to the same string,
        /// only NextClicked fires. Text matching neither resource raises nothing. A null sender or
        /// a null Text throws inside the try and is only reported.
        /// </summary>
        private void Button_Clicked(object sender, EventArgs e)
        {
            try
            {
                var btnSender = (sender as Xamarin.Forms.Button);
                if (btnSender.Text.ToUpper() == Localization.AppResources.Common_NextButton.ToUpper())
                {
                    if (!(NextClicked is null))
                        NextClicked(sender, e);
                }
                else if (btnSender.Text.ToUpper() == Localization.AppResources.Accessibility_Common_BackButton.ToUpper())
                    if (!(BackClicked is null))
                        BackClicked(sender, e);
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        #endregion Commands

        #region Controls

        /// <summary>
        /// InitializeComponent must run before any bindable property change can find the Grid and
        /// Button that the callbacks search for.
        /// </summary>
        public NavigationButton()
        {
            InitializeComponent();
        }

        #endregion Controls
    }
}
