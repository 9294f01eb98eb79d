/*
 * Exposes a bindable error list. OnAppearing copies the given list into Errors, so later changes
 * to the caller's list do not show; passing null throws.
 */
using BeldaRo.Utils;
using System.Collections.Generic;

namespace BeldaRo.ViewModels
{
    public class ErrorsViewModel : BaseViewModel
    {
        private List<Errors> errors;

        public List<Errors> Errors
        {
            get => errors;
            set => SetProperty(ref errors, value);
        }

        public void OnAppearing(List<Errors> errors)
        {
            Errors = new List<Errors>(errors);
        }
    }
}
