/*
 * Code-behind for a profile page whose view model comes from the XAML binding context. The
 * constructor gives the page's Navigation to that view model and hooks Appearing. Each appearance
 * subscribes to the language-change message, shows notifications only when a Firebase token is
 * stored, adjusts iOS safe-area padding, runs the view model's OnAppearing and refreshes the label
 * texts. OnDisappearing removes that subscription again.
 */
using System;
using System.Collections.Generic;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Plugin.Multilingual;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManageProfilePage : ContentPage, Interface.IBackPage
	{
		public ManageProfilePage()
		{
			InitializeComponent();
			((ManageProfileViewModel)BindingContext).Navigation = Navigation;
			AttachEventhandlers();
		}

		private void AttachEventhandlers()
		{
			Appearing += (object sender, EventArgs e) =>
			{
				//Update UI labels
				MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
					{
						UpdateControls();							
					});


				NotificationsLayout.IsVisible = (Preferences.Get("FirebaseToken", "") != null &&
												Preferences.Get("FirebaseToken", "") != "");

				if (BindingContext is ManageProfileViewModel mpvm)
				{
					try
                    {
						Header.UseSafeArea = this.On<iOS>().UsingSafeArea();
						// Bottom padding is set only while it is still zero, so later appearances
						// don't add the footer inset again.
						if (Padding.Bottom == 0  && Device.RuntimePlatform == "iOS")
                        {
							Padding = new Thickness(0, 0, 0, this.On<iOS>().UsingSafeArea() ? AppShell.PaddingBottomFooter : 0);
						}
						// The page-level safe area is switched off after its value has been copied
						// to the header and the padding.
						this.On<iOS>().SetUseSafeArea(bool.Parse("false"));						
						mpvm.OnAppearing();
						UpdateControls();
					}catch(Exception ex)
                    {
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

			try
			{
				var isEnglishLang = false;
				// A missing preference gives es-MX, and an empty one falls back to the device
				// culture. Only the first two letters are compared, so en-US and en-GB both count
				// as English. A tag shorter than two characters throws, and the catch records it.
				var Lang = Preferences.Get("Language", "es-MX");

				if (string.IsNullOrEmpty(Lang))
				{
					Lang = CrossMultilingual.Current.CurrentCultureInfo.IetfLanguageTag;
				}

				Lang = Lang.Substring(0, 2);

				if (Lang == "en")
				{
					isEnglishLang = true;
				}

				// Profile can be null here, and then the English flag is skipped.
				if (((ManageProfileViewModel)BindingContext).Profile != null)
					((ManageProfileViewModel)BindingContext).Profile.IsEnglishLang = isEnglishLang;

            
				Header.Title = AppResources.ManageProfile_Title;
				L1.Text = AppResources.ManageProfile_PersonalInfo;
				L2.Text = AppResources.FullName;
				L3.Text = AppResources.Address;
				L4.Text = AppResources.Phone;
				L5.Text = AppResources.ManageProfile_BirthDate;
				L6.Text = AppResources.ManageProfile_BirthCountry;
				L7.Text = AppResources.ManageProfile_LegendOne;
				L8.Text = AppResources.ManageProfile_LegendTwo;
				L9.Text = AppResources.Transfer_AdditionalInfoStepTitle;
				L10.Text = AppResources.ManageProfile_SubmitDocs;
				L11.Text = AppResources.ManageProfile_LangPreference;
				L12.Text = AppResources.ManageProfile_ENGLang;
				L13.Text = AppResources.ManageProfile_ESLang;
				L14.Text = AppResources.ManageProfile_NotificationsAndPromos;
				L15.Text = AppResources.ManageProfile_Allow_Notifications;
			}
			catch (Exception e)
			{
				Crashes.TrackError(e);
			}
		}

		public Dictionary<string, bool> isDefaultGoBack()
		{
			return new Dictionary<string, bool>()
			{
				{ "defaultGoBack", false },
				{ "exceptionGoBack" , false}
			};
		}

		public void executeGoBack()
		{
			((ManageProfileViewModel)BindingContext).BackCommand.Execute(null);
		}
	}
}
