/*
 * Shows a popup for confirming or cancelling a duplicate wire, bound to a view model built from
 * the beneficiary name and callback. Each button's text, accessibility name and help text come
 * from one localized string.
 */
using System;
using BeldaRo.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace BeldaRo.Views.PopUps
{
	public partial class DuplicateWirePopup : PopupPage
	{
        public DuplicateWirePopup(string BeneficiaryName, Action<string> action)
		{
            // Must run first, since the XAML-named buttons used below are only assigned here.
            InitializeComponent();
            BindingContext = new DuplicateWirePopupViewModel(BeneficiaryName, action);

            ConfirmButton.Text = Localization.AppResources.Duplicate_Wire_Alert_Button_Confirm;
            AutomationProperties.SetName(ConfirmButton, Localization.AppResources.Duplicate_Wire_Alert_Button_Confirm);
            AutomationProperties.SetHelpText(ConfirmButton, Localization.AppResources.Duplicate_Wire_Alert_Button_Confirm);

            CancelButton.Text = Localization.AppResources.Duplicate_Wire_Alert_Button_Cancel;
            AutomationProperties.SetName(CancelButton, Localization.AppResources.Duplicate_Wire_Alert_Button_Cancel);
            AutomationProperties.SetHelpText(CancelButton, Localization.AppResources.Duplicate_Wire_Alert_Button_Cancel);
        }
	}
}
