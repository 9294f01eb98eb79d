/*
 * A page whose code-behind hands its Navigation to the view model that the XAML sets as
 * BindingContext, sets up iOS safe-area padding each time it appears, and forwards four tap
 * handlers to tracking calls on the view model's BranchService. The "ChangeLanguage" subscription
 * is made on every Appearing and removed in OnDisappearing, so it is active only while the page is
 * shown.
 */
namespace BeldaRo.Views
{
    using System;
    using Microsoft.AppCenter.Crashes;
    using Xamarin.Forms;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
    using Xamarin.Forms.Xaml;
    using BeldaRo.ViewModels;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BranchioPage : ContentPage
    {
        public BranchioPage()
        {
            // InitializeComponent must run first because the XAML supplies the BindingContext; the
            // hard cast on the next line fails if that context is missing or is not a
            // BranchioViewModel.
            this.InitializeComponent();
            ((BranchioViewModel)this.BindingContext).Navigation = this.Navigation;

            this.AttachEventhandlers();
        }

        private void AttachEventhandlers()
        {
            this.Appearing += (sender, e) =>
            {
                // Subscriber key "FromAllPages" must match the one passed to Unsubscribe in
                // OnDisappearing.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", new Action<string>((s) =>
                {
                    this.UpdateControls();
                }));

                if (this.BindingContext is BranchioViewModel vm)
                {
                    try
                    {
                        this.HeaderNav.UseSafeArea = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea();
                        // Padding is set only while its bottom is 0, so an appearance after a
                        // nonzero bottom has been set leaves it alone.
                        if (this.Padding.Bottom == 0 && Xamarin.Forms.Device.RuntimePlatform == "iOS")
                        {
                            this.Padding = new Thickness(0, 0, 0, this.On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
                        }


                        // Turning the platform safe area off means that, on later appearances, the
                        // UsingSafeArea reads above return false.
                        this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);

                    }
                    catch (Exception ex)
                    {
                        // Layout errors are reported to App Center instead of escaping the
                        // Appearing handler.
                        Crashes.TrackError(ex);
                    }
                }
            };
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
        }
        private void UpdateControls(object s = null)
        {
        }
        private void TrackCommerceEvent_Tapped(object sender, EventArgs e)
        {

            if (this.BindingContext is BranchioViewModel vm)
            {
                vm.BranchService.TrackCommerceEvent();
            }
        }
        private void TrackContentEvent_Tapped(object sender, EventArgs e)
        {
            if (this.BindingContext is BranchioViewModel vm)
            {
                vm.BranchService.TrackContentEvent();
            }
        }
        private void TrackLifeEvent_Tapped(object sender, EventArgs e)
        {
            if (this.BindingContext is BranchioViewModel vm)
            {
                vm.BranchService.TrackLifeEvent();
            }
        }
        private void TrackCustomEvent_Tapped(object sender, EventArgs e)
        {
            if (this.BindingContext is BranchioViewModel vm)
            {
                // This handler passes fixed arguments; the other three handlers call their
                // tracking methods without arguments.
                vm.BranchService.TrackCustomEvent("placement", "MX", "Placement_Description");
            }
        }
    }
}
