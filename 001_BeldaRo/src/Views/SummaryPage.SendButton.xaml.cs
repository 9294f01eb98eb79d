/*
 * Calls PostWire on the page's SummaryViewModel when the send button fires, and reports any thrown
 * exception to App Center instead of letting it escape.
 */
using System;
using BeldaRo.Controls;
using BeldaRo.Models;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Crashes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views;

public partial class SummaryPage : ContentPage
{
	private async void SendButtonActivated(object sender, EventArgs e)
	{
		// Aqui mando a llamar el view model
		try {
			string Subtotal = string.Empty;
			((SummaryViewModel)this.BindingContext).PostWire(Subtotal);
		}
		catch (Exception ex)
		{
			// A BindingContext that is null or not a SummaryViewModel also ends up here, as a null
			// reference or invalid cast.
			Microsoft.AppCenter.Crashes.Crashes.TrackError(ex);
			var message1 = ex.Message;
		}
	}
}
