/*
 * Decides when the debit card form may move on and reacts to a back request. Each text or picker
 * handler first re-runs ValidateFields, which enables NextBtn, and then shows or hides the error
 * label for its own field. Any exception in a handler is reported through App Center Crashes
 * rather than escaping the event. The back-page members report false for both back flags and hand
 * the back action to the view model's BackCommand.
 */
using System;
using System.Collections.Generic;
using BeldaRo.Data.ConfigurationStatesOutput;
using BeldaRo.Localization;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;

namespace BeldaRo.Views
{
    public partial class DebitCardMethodPage : ContentPage, Interface.IBackPage
    {
        private void cvv_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // This runs before the label update, so the button state follows the newest text;
                // ValidateFields reads the Entry's Text property, which already holds the new
                // value when the event fires.
                ValidateFields();

                // This test is looser than the one in ValidateFields: text of "   " hides the
                // label, yet NextBtn stays disabled because whitespace-only text fails
                // IsNullOrWhiteSpace.
                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel4.IsVisible = true;
                    ErrorLabel4.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel4.IsVisible = false;
                    ErrorLabel4.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                // A failure is logged and dropped, so the page stays open and the label may keep
                // its old state.
                Crashes.TrackError(ex);
            }
        }

        private void street_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();

                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel5.IsVisible = true;
                    ErrorLabel5.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel5.IsVisible = false;
                    ErrorLabel5.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void city_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();

                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel6.IsVisible = true;
                    ErrorLabel6.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel6.IsVisible = false;
                    ErrorLabel6.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void postalcode_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                ValidateFields();

                if (string.IsNullOrEmpty(e.NewTextValue))
                {
                    ErrorLabel8.IsVisible = true;
                    ErrorLabel8.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel8.IsVisible = false;
                    ErrorLabel8.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void StatePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                ValidateFields();

                // SelectedIndex is -1 when no item is chosen, for example before the first pick.
                if (StatePicker.SelectedIndex == -1)
                {
                    ErrorLabel7.IsVisible = true;
                    ErrorLabel7.Text = AppResources.IsEmpty;
                }
                else
                {
                    ErrorLabel7.IsVisible = false;
                    ErrorLabel7.Text = string.Empty;
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }
        }

        private void ValidateFields()
        {
            // The as cast yields null when nothing is selected or the item is of another type;
            // state?.Name is then null and the button stays disabled.
            StatesOutput state = StatePicker.SelectedItem as StatesOutput;

            // The button turns on only when every entry listed here has non-whitespace text and
            // the picked state has a non-blank Name.
            NextBtn.IsEnabled = !string.IsNullOrWhiteSpace(cardnumber.Text) &&
                                !string.IsNullOrWhiteSpace(cardname.Text) &&
                                !string.IsNullOrWhiteSpace(expiration.Text) &&
                                !string.IsNullOrWhiteSpace(cvv.Text) &&
                                !string.IsNullOrWhiteSpace(street.Text) &&
                                !string.IsNullOrWhiteSpace(city.Text) &&
                                !string.IsNullOrWhiteSpace(state?.Name);
        }


        public Dictionary<string, bool> isDefaultGoBack()
        {
            // A new dictionary is built on each call, and both flags are false.
            return new Dictionary<string, bool>
            {
                { "defaultGoBack", false },
                { "exceptionGoBack", false }
            };
        }

        public void executeGoBack()
        {
           ((DebitCardMethodViewModel)BindingContext).BackCommand.Execute(null);
        }
    }
}
