/*
 * Shows a popup of localized legal disclaimers, sized from the main page and closed by a tap or a
 * button. The constructor fills the labels and refills them whenever a language change message
 * arrives.
 */
using System;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace BeldaRo.Views.PopUps
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LegalDisclaimersPopUp : Popup
	{
		public LegalDisclaimersPopUp()
		{
			InitializeComponent();

			var width = Application.Current.MainPage.Width;
			var height = Application.Current.MainPage.Height;

			// Leaves a 40-unit horizontal and 50-unit vertical margin, so a 400×800 page gives a
			// 360×750 popup.
			Size = new Size(width - 40, height - 50);

			Content.Background = Brush.Transparent;

			MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", s =>
			{
				UpdateControls();
			});

			UpdateControls();
		}

		private void UpdateControls(object s = null)
		{
			L0.Text = Localization.AppResources.DisclaimersTitle;
			// Only the exact preference "en-US" picks the English agreement link. The default
			// "en-MX" and any other value pick the Spanish one.
			L1.Text = string.Format(Localization.AppResources.DisclaimerOne, Preferences.Get("Language", "en-MX") == "en-US" ? "https://www.remittances.example/about-us/user-agreement" : "https://www.remittances.example/es/about-us/user-agreement");
			L2.Text = Localization.AppResources.DisclaimerTwo;
			L3.Text = Localization.AppResources.DisclaimerThree;
			L4.Text = Localization.AppResources.DisclaimerFour;
			L5.Text = Localization.AppResources.DisclaimerFive;
			L6.Text = Localization.AppResources.DisclaimerSix;
		}

		/// <summary>
		/// The tap and the button both close the popup with a null result.
		/// </summary>
		void TapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			Dismiss(null);
		}

		void Button_Clicked(object sender, EventArgs e)
		{
			Dismiss(null);
		}
	}
}
