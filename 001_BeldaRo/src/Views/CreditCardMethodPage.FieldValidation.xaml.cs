/*
 * Live validation for the card and address form. Each field's change handler first recomputes
 * whether NextBtn is enabled from all required fields, then shows or hides that field's own error
 * label with the empty-value message. Any exception in a handler is sent to App Center Crashes
 * rather than escaping the UI event. For the IBackPage contract, the page reports both go-back
 * flags as false and goes back through the view model's BackCommand.
 */
using BeldaRo.Data;
using BeldaRo.Views.Interface;
using Microsoft.AppCenter.Crashes;
using System;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views;

public partial class CreditCardMethodPage : ContentPage, IBackPage
{
    private void cvv_TextChanged(object sender, TextChangedEventArgs e)
    {
        try
        {
            ValidateFields();
            // This check uses IsNullOrEmpty, while ValidateFields uses IsNullOrWhiteSpace, so a
            // value of "   " hides the label but still leaves NextBtn disabled.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                ErrorLabel4.IsVisible = true;
                ErrorLabel4.Text = Localization.AppResources.IsEmpty;
            }
            else
            {
                ErrorLabel4.IsVisible = false;
                ErrorLabel4.Text = string.Empty;
            }
        }
        catch (Exception ex)
        {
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
                ErrorLabel5.Text = Localization.AppResources.IsEmpty;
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
                ErrorLabel6.Text = Localization.AppResources.IsEmpty;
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
            // ValidateFields does not check the postal code, so clearing it shows this label while
            // NextBtn can remain enabled.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                ErrorLabel8.IsVisible = true;
                ErrorLabel8.Text = Localization.AppResources.IsEmpty;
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
            // A SelectedIndex of -1 means nothing is selected, and that is the only case treated
            // as empty here.
            if (StatePicker.SelectedIndex == -1)
            {
                ErrorLabel7.IsVisible = true;
                ErrorLabel7.Text = Localization.AppResources.IsEmpty;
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
        // The as-cast yields null when nothing is selected or the item is another type; the ?.
        // then gives a null Name, which disables the button.
        var stateSelected = StatePicker.SelectedItem as Data.ConfigurationStatesOutput.StatesOutput;
        NextBtn.IsEnabled =
        (
            !string.IsNullOrWhiteSpace(cardnumber.Text) &&
            !string.IsNullOrWhiteSpace(cardname.Text) &&
            !string.IsNullOrWhiteSpace(expiration.Text) &&
            !string.IsNullOrWhiteSpace(cvv.Text) &&
            !string.IsNullOrWhiteSpace(street.Text) &&
            !string.IsNullOrWhiteSpace(city.Text) &&
            !string.IsNullOrWhiteSpace(stateSelected?.Name)
        );
    }
    /// <summary>
    /// Both flags are always false, and a new dictionary is built on each call, so changes a caller
    /// makes never carry over to later calls.
    /// </summary>
    public Dictionary<string, bool> isDefaultGoBack()
    {
        var dictStatus = new Dictionary<string, bool>()
        {
            { "defaultGoBack", false },
            { "exceptionGoBack", false }
        };
        return dictStatus;
    }

    /// <summary>
    /// Assumes BindingContext is a CreditCardMethodViewModel; any other type throws
    /// InvalidCastException, and a null BindingContext throws NullReferenceException.
    /// </summary>
    public void executeGoBack()
    {
        ((ViewModels.CreditCardMethodViewModel)BindingContext).BackCommand.Execute(null);
    }
}
