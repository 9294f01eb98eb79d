/*
 * Filters the destination amount entry as the user types. Clearing the field sets the view model's
 * DestinationAmount to null. Text that isn't digits with an optional point and at most two
 * decimals is either repaired or reverted, and valid text is left unchanged.
 */
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace BeldaRo.Views
{
    public partial class SendMoneyPage : ContentPage, IBackPage
    {
        private void DestinationAmount_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (sender is Entry entry)
            {
                if (string.IsNullOrWhiteSpace(entry.Text))
                {
                    var viewModel = (SendMoneyViewModel)BindingContext;
                    viewModel.DestinationAmount = null;
                    return;
                }
            }

            if (sender is Entry amount)
            {
                if (!string.IsNullOrWhiteSpace(amount.Text))
                {
                    // Accepts digits with one optional point and up to two decimals, such as
                    // "12.5" or ".75"; "1.234" and "1..5" fail.
                    var regex = new Regex(@"^\d*\.?([0-9]{1,2})?$");
                    if(amount.Text.Equals("0"))
                    {
                        return;
                    }
                    else if (!regex.IsMatch(amount.Text))
                    {
                        // Runs of points collapse to one, so "1..5" becomes "1.5", which parsing
                        // then reformats to "1.50"; "1.2345" becomes "1.23".
                        amount.Text = Regex.Replace(amount.Text, @"\.+", ".");
                        if (decimal.TryParse(amount.Text, out var value))
                        {
                            amount.Text = value.ToString("F2");
                        }
                        else
                        {
                            // Text that still won't parse falls back to the value it had before
                            // this change.
                            amount.Text = e.OldTextValue;
                        }
                    }
                }
            }
        }
    }
}
