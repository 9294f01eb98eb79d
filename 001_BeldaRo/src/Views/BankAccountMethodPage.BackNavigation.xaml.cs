/*
 * Implements the page's back-navigation hooks: both go-back flags come back false, and the back
 * action goes to the bound view model's BackCommand.
 */
using System.Collections.Generic;
using BeldaRo.ViewModels;
using BeldaRo.Views.Interface;
using Xamarin.Forms;

namespace BeldaRo.Views
{
    public partial class BankAccountMethodPage : ContentPage, IBackPage
    {
        public Dictionary<string, bool> isDefaultGoBack()
        {
            return new Dictionary<string, bool>
            {
                {
                    "defaultGoBack", false
                },
                {
                    "exceptionGoBack", false
                }
            };
        }

        /// <summary>
        /// BindingContext must be a BankAccountMethodViewModel, or the cast throws.
        /// </summary>
        public void executeGoBack()
        {
            ((BankAccountMethodViewModel) BindingContext).BackCommand.Execute(null);
        }
    }
}
