/*
 * Code-behind for an email entry page: it checks the typed address when the entry loses focus,
 * styles the border, error icon and label to match, and enables the Next button only when text is
 * present. Both constructors set up the view model's error flag, transfer-process flag and
 * navigation, then disable Next. Appearing subscribes to language changes, refreshes the localized
 * texts, adjusts iOS safe-area padding and calls the view model's OnAppearing. Disappearing
 * removes that subscription and calls OnDisappearing. Back navigation goes through the view
 * model's BackCommand.
 */
using System.Collections.Generic;
using BeldaRo.CustomForms;
using BeldaRo.Extensions;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Application = Xamarin.Forms.Application;
using Xamarin.Forms.Xaml;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Extensions;
using System;
using BeldaRo.Enums;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignInSignUpPage : ContentPage,IBackPage
	{
		public static string TAG = "SignInSignUpPage";

		public SignInSignUpPage()
		{
			Analytics.TrackEvent(TAG + "-Constructor");
			InitializeComponent();
			AttachEventhandlers();
			if (BindingContext is SignInSignUpViewModel vm)
			{
				// The error flag starts true and stays that way until focusing the entry, or
				// leaving it with a valid or empty value, clears it.
				vm.EmailEntryHasError = true;
			}
			((SignInSignUpViewModel)BindingContext).FromTransferProcess = false;
			((SignInSignUpViewModel)BindingContext).Navigation = Navigation;
			UserDialogs.Instance.HideLoading();
			// Next stays disabled until ValidateFields runs after the entry loses focus.
			NextBtn.IsEnabled = false;
		}

		/// <summary>
		/// The flag is read with .Value, so passing an explicit null throws
		/// InvalidOperationException instead of falling back to false.
		/// </summary>
		public SignInSignUpPage(bool? fromTransferProcess= false)
		{
			Analytics.TrackEvent(TAG + "-Constructor");
			InitializeComponent();
			AttachEventhandlers();
			if (BindingContext is SignInSignUpViewModel vm)
			{
				vm.EmailEntryHasError = true;
			}
			((SignInSignUpViewModel)BindingContext).FromTransferProcess = fromTransferProcess.Value;
			((SignInSignUpViewModel)BindingContext).Navigation = Navigation;
			UserDialogs.Instance.HideLoading();
			NextBtn.IsEnabled = false;
		}

		/// <summary>
		/// Updates the controls.
		/// </summary>
		/// <param name="s">object</param>
		private void UpdateControls(object s = null)
		{
			header.Title = AppResources.Accessibility_SignIn_SignUp_Title;
			emailentrytitle.Text = AppResources.Accessibility_SignIn_EmailEntry_Title;
			emailEntry.Placeholder= AppResources.Accessibility_SignIn_EmailEntry_PlaceHolder;
			SkipButton.Text = AppResources.Common_BackButton;
			NextBtn.Text = AppResources.Common_NextButton;
			ErrorLabel.Text = AppResources.SignIn_Wrong_Email;
		}

		/// <summary>
		/// Attaches event handlers. This method is called in constructor.
		/// </summary>
		private void AttachEventhandlers()
		{
			Analytics.TrackEvent(TAG + "-AttachEventHandlers");

			Appearing += (sender, e) =>
			{
				// The subscription is added on every appearance and removed on Disappearing, so
				// the two stay paired; the callback ignores the message payload and just reapplies
				// the texts.
				MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
					UpdateControls());

				if (BindingContext is SignInSignUpViewModel bindingContext)
				{
					UpdateControls();
					
					header.UseSafeArea = On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea();
					// Padding is added only while the bottom padding is still 0 on iOS, so later
					// appearances do not add it again.
					if (Padding.Bottom == 0 && Device.RuntimePlatform == Device.iOS)
					{
						// The footer padding from AppShell is applied only when the page reports
						// it uses the safe area; otherwise the bottom padding is 0.
						Padding = new Thickness(0, 0, 0,On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea()
							? AppShell.PaddingBottomFooter : 0);
					}
					On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(false);
					bindingContext.OnAppearing();
					// Both branches of the conditional give false, so safe-area use is switched
					// off again after OnAppearing whatever its state.
					On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>().UsingSafeArea() ? false : false);

				}
			};
			Disappearing += (sender, e) =>
			{
				MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
				var bindingContext = this.BindingContext as SignInSignUpViewModel;
				if (bindingContext != null)
				{
					bindingContext.OnDisappearing();
				}
			};
		}

		/// <summary>
		/// When Email Gets focuses
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void emailEntry_Focused(object sender, FocusEventArgs e)
		{
			Analytics.TrackEvent(TAG + "-EmailEntryFocused");
			if (BindingContext is SignInSignUpViewModel vm)
			{
				IconError.IsVisible = false;
				vm.EmailEntryHasError = false;
				emailEntry.BorderThickness = 2;
				emailEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
				ErrorLabel.IsVisible = false;
			}
		}

		/// <summary>
		/// When Email Gets Unfocused
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void emailEntry_Unfocused(object sender, FocusEventArgs e)
		{
			Analytics.TrackEvent(TAG + "-EmailEntryUnFocused");
			if (BindingContext is SignInSignUpViewModel vm)
			{
				// Null or empty text counts as no error. The border is grey if the entry is not
				// focused and green if it is.
				if (!string.IsNullOrEmpty(emailEntry.Text))
				{
					if (RegExExtension.IsValid(emailEntry.Text, AppShell.RegExForEmail))
					{
						IconError.IsVisible = false;
						vm.EmailEntryHasError = false;
						emailEntry.BorderThickness = 2;
						emailEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
						ErrorLabel.IsVisible = false;

					}
					else
					{
						ErrorLabel.IsVisible = true;
						vm.EmailEntryHasError = true;
						IconError.IsVisible = true;
						emailEntry.BorderThickness = 2;
						emailEntry.BorderColor = (Color)Application.Current.Resources["Monza"];
						// Returning here skips ValidateFields, so Next keeps whatever enabled
						// state it already had.
						return;
					}
				}
				else
				{
					IconError.IsVisible = false;
					ErrorLabel.IsVisible = false;
					vm.EmailEntryHasError = false;
					emailEntry.BorderThickness = 2;
					if (!emailEntry.IsFocused)
					{
						emailEntry.BorderColor = (Color)Application.Current.Resources["RollingStone"];
							
					}
					else
					{
						emailEntry.BorderColor = (Color)Application.Current.Resources["FunGreen"];
					}
				}
				ValidateFields();
			}
		}

		/// <summary>
		/// validate the form to enable or disable the button
		/// </summary>
		private void ValidateFields()
		{
			// Text made only of whitespace counts as empty, so "   " leaves Next disabled.
			NextBtn.IsEnabled = !string.IsNullOrWhiteSpace(emailEntry.Text);
		}

		/// <summary>
		/// Both back-handling flags are reported as false.
		/// </summary>
		public Dictionary<string, bool> isDefaultGoBack()
		{
			return new Dictionary<string, bool>
			{
				{ "defaultGoBack",false},
				{"exceptionGoBack",false}
			};
		}

		/// <summary>
		/// The direct cast throws if BindingContext is not a SignInSignUpViewModel.
		/// </summary>
		public void executeGoBack()
		{
			((SignInSignUpViewModel)BindingContext).BackCommand.Execute(null);
		}
	}
}
