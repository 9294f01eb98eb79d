/*
 * Gives the popup class a static text tag that holds the class's own name.
 */
using BeldaRo.CustomForms;
using Rg.Plugins.Popup.Services;
using BeldaRo.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;

namespace BeldaRo.Views.PopUps
{
    public partial class SearchTransferPopUp : Popup
    {
		/// <summary>
		/// The class name is typed in as text, so a rename must update it by hand.
		/// </summary>
		public static string TAG = "SearchTransferPopUp";
    }
}
