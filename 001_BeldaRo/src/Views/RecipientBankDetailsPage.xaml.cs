/*
 * Code-behind for a page that collects a recipient's bank account number and, when the chosen bank
 * lists account types, offers a switch between the first two of them. The constructor copies
 * navigation, the validation flag, the level and the bank's first two account-type names into the
 * RecipientBankDetailsViewModel held in BindingContext, then attaches Appearing and Disappearing
 * handlers. On each appearance UpdateControls fills localized texts and the account-type labels
 * from view-model state before the view model's OnAppearing receives the bank. A language-change
 * message reruns UpdateControls without the bank, and back navigation is handed to the view
 * model's BackCommand.
 */
using static BeldaRo.Constants;
using BeldaRo.Helpers;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Device;


namespace BeldaRo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipientBankDetailsPage : ContentPage, Interface.IBackPage
    {
        public RecipientBankDetailsPage(BeldaRo.Data.Payer.GetBanksOutput.Record selectedBank, bool fromValidateInfo = false, int? level = null)
        {
            // Must run before the casts below, which expect BindingContext to already be a
            // RecipientBankDetailsViewModel; any other type throws InvalidCastException.
            InitializeComponent();
            ((RecipientBankDetailsViewModel)BindingContext).Navigation = Navigation;
            ((RecipientBankDetailsViewModel)BindingContext).FromValidateInfo = fromValidateInfo;
            ((RecipientBankDetailsViewModel)BindingContext).Level = level;

            // Only the first two account types are read. For a bank with types [A, B, C], Op1 is
            // A, Op2 is B and C is ignored. A null bank or an empty list hides the selector and
            // blanks both names.
            if (selectedBank is not null && selectedBank.AccountTypes is not null && selectedBank.AccountTypes.Count > 0)
            {
                ((RecipientBankDetailsViewModel)BindingContext).ShowAccountType = true;
                ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp1 = selectedBank.AccountTypes[0].Name;
                ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp1 = selectedBank.AccountTypes[0].Name;

                // With exactly one type, Op2 is emptied but SwitchLabelCheckedTextOp2 is not
                // assigned, so it keeps whatever value the view model already had.
                if (selectedBank.AccountTypes.Count > 1)
                {
                    ((RecipientBankDetailsViewModel)BindingContext).MoreThanOneOptions = true;
                    ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp2 = selectedBank.AccountTypes[1].Name;
                    ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp2 = selectedBank.AccountTypes[1].Name;
                }
                else
                {
                    ((RecipientBankDetailsViewModel)BindingContext).MoreThanOneOptions = false;
                    ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp2 = string.Empty;
                }
            }
            else
            {
                ((RecipientBankDetailsViewModel)BindingContext).ShowAccountType = false;
                ((RecipientBankDetailsViewModel)BindingContext).MoreThanOneOptions = false;
                ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp1 = string.Empty;
                ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp2 = string.Empty;
            }

            // Called once per page instance, so each handler is attached once; the bank is
            // captured by the lambdas and reused on every appearance.
            AttachEventhandlers(selectedBank);
        }

        void AttachEventhandlers(BeldaRo.Data.Payer.GetBanksOutput.Record selectedBank)
        {
            Appearing += (sender, e) =>
            {

                // Subscribed on every appearance and removed in Disappearing, so the language
                // callback is only active while the page is shown.
                MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
                {
                    // Called without a bank, so UpdateControls takes its MyBank branch and the
                    // account-type labels come from the view model's MyBank.
                    UpdateControls();
                });


                if (BindingContext is RecipientBankDetailsViewModel viewModel)
                {
                    // Runs before viewModel.OnAppearing, so the labels are built from values set
                    // in the constructor, not from anything OnAppearing changes.
                    UpdateControls(selectedBank);
                    header.CurrentStep = 4;
                    header.UseSafeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<iOS>());
                    // The bottom-zero test means padding is only assigned while it is still zero;
                    // once PaddingBottomFooter is applied, later appearances keep it.
                    if (Padding.Bottom == 0 && Device.RuntimePlatform == "iOS")
                    {
                        Padding = new Thickness(0, 0, 0, Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UsingSafeArea(On<iOS>()) ? AppShell.PaddingBottomFooter : 0);
                    }

                    // Safe area is turned off after being read, so a later appearance reads false
                    // and sets header.UseSafeArea to false, while the padding from the first pass
                    // stays.
                    Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), false);

                    viewModel.OnAppearing(selectedBank);

                }
            };
            Disappearing += (sender, e) =>
            {
                MessagingCenter.Unsubscribe<string>("FromAllPages", "ChangeLanguage");
                if (BindingContext is RecipientBankDetailsViewModel viewModel)
                {
                    viewModel.OnDisappearing();
                }
            };
        }




        /// <summary>
        /// A null argument or one that is not a bank record falls through to the MyBank branch.
        /// </summary>
        private void UpdateControls(object s = null)
        {
            header.Title = Localization.AppResources.Transfer_BankDepositStepTitle;
            L4.Text = Localization.AppResources.RBP_RecipientBankAccNumb;
            L6.Text = Localization.AppResources.RBP_EnterRecipientBankAccType;

            L5.Text = Localization.AppResources.Label1;
            Last2Entry.Placeholder = Localization.AppResources.Label2;

            ErrorLabel3.Text = Localization.AppResources.Label0;

            var m = s as BeldaRo.Data.Payer.GetBanksOutput.Record;
            if (m is not null)
            {
                // If a bank is passed but has no account types, neither branch runs and L7, L8 and
                // CheckText keep their previous text.
                if (m.AccountTypes is not null && m.AccountTypes.Count > 0)
                {
                    ((RecipientBankDetailsViewModel)BindingContext).L7AccountTypeOp1 = ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp1;
                    ((RecipientBankDetailsViewModel)BindingContext).L8AccountTypeOp2 = ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp2;

                    L7.Text = ((RecipientBankDetailsViewModel)BindingContext).L7AccountTypeOp1;
                    L8.Text = ((RecipientBankDetailsViewModel)BindingContext).L8AccountTypeOp2;
                    // Shows the second option's text when IsCheckingToogled is true, otherwise the
                    // first's.
                    CheckText.Text = ((RecipientBankDetailsViewModel)BindingContext).IsCheckingToogled ?
                        ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp2 :
                        ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp1;

                }
            }
            else if (((RecipientBankDetailsViewModel)BindingContext).MyBank is not null
                && ((RecipientBankDetailsViewModel)BindingContext).MyBank.AccountTypes is not null
                && ((RecipientBankDetailsViewModel)BindingContext).MyBank.AccountTypes.Count > 0)
            {
                ((RecipientBankDetailsViewModel)BindingContext).L7AccountTypeOp1 = ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp1;
                ((RecipientBankDetailsViewModel)BindingContext).L8AccountTypeOp2 = ((RecipientBankDetailsViewModel)BindingContext).AccountTypeOp2;

                L7.Text = ((RecipientBankDetailsViewModel)BindingContext).L7AccountTypeOp1;
                L8.Text = ((RecipientBankDetailsViewModel)BindingContext).L8AccountTypeOp2;
                CheckText.Text = ((RecipientBankDetailsViewModel)BindingContext).IsCheckingToogled ?
                    ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp2 :
                    ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp1;
            }


            Last1Entry.Placeholder = Localization.AppResources.RBP_EnterRecipientBankAccNumb;

            SkipButton.Text = Localization.AppResources.Common_BackButton;
            NextBtn.Text = Localization.AppResources.Common_NextButton;
        }

        /// <summary>
        /// Acts only when MyBank has at least two account types; with fewer, toggling changes
        /// neither the label nor the view model here.
        /// </summary>
        private void _switchAccountType_Toggled(object sender, ToggledEventArgs e)
        {
            if (((RecipientBankDetailsViewModel)BindingContext).MyBank is not null
                && ((RecipientBankDetailsViewModel)BindingContext).MyBank.AccountTypes is not null
                && ((RecipientBankDetailsViewModel)BindingContext).MyBank.AccountTypes.Count > 1)
            {
                // Both branches update CheckText directly, so the label follows the switch state.
                if (e.Value)
                {
                    ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedText = ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp2;
                    // e.Value true selects the second account type's text and records the toggled
                    // state as true.
                    CheckText.Text = ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedText;
                    ((RecipientBankDetailsViewModel)BindingContext).SwitchAccountTypeIsToggled = true;
                }
                else
                {
                    ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedText = ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedTextOp1;
                    // Switching off restores the first account type's text and clears the toggled
                    // flag.
                    CheckText.Text = ((RecipientBankDetailsViewModel)BindingContext).SwitchLabelCheckedText;
                    ((RecipientBankDetailsViewModel)BindingContext).SwitchAccountTypeIsToggled = false;
                }
            }
        }

        public Dictionary<string, bool> isDefaultGoBack()
        {
            // A new dictionary on each call, with both keys present and set to false.
            return new Dictionary<string, bool>
            {
                { "defaultGoBack", false },
                { "exceptionGoBack", false }
            };
        }

        /// <summary>
        /// Back handling is delegated entirely to the view model's BackCommand, executed with a
        /// null parameter.
        /// </summary>
        public void executeGoBack()
        {
            ((RecipientBankDetailsViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}
