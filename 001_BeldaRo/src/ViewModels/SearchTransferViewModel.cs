/*
 * Holds the filters of a transfer search popup: either a tracking code, or a name with a date
 * range. On apply, it records in IsValid whether the filters are usable, then tells the popup to
 * close through a "DismissPopup" message. Each date property keeps a text copy in sync for
 * display.
 */
using BeldaRo.Localization;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace BeldaRo.ViewModels
{
    public class SearchTransferViewModel : BaseViewModel
    {
        private bool isValid;
        public Command ApplyFiltersCommand { get; set; }
        public Command DeleteCommand { get; set; }

        private bool isByTrackingToogled;
        public bool IsValid { get => isValid; set { SetProperty(ref isValid, value); } }

        /// <summary>
        /// Chooses the rule that ApplyFiltersCommandExecute checks: tracking mode needs Code, and
        /// the other mode needs a name or a date.
        /// </summary>
        public bool IsByTrackingToogled
        {
            get => isByTrackingToogled;
            set
            {
                SetProperty(ref isByTrackingToogled, value);
            }
        }

        string name;
        public string Name { get => name; set { SetProperty(ref name, value); } }

        string code;

        public string Code { get => code; set { SetProperty(ref code, value); } }
        DateTime? fromDate;
        public DateTime? FromDate
        {
            get => fromDate;
            set
            {
                // Mirrors the date as day/month/year text with two-digit day and month, or null
                // when the date is cleared.
                StringFromDate = value?.ToString("dd/MM/yyyy");
                SetProperty(ref fromDate, value);
            }
        }
        public String FromDateShow { get; set; }
        DateTime? toDate;
        public DateTime? ToDate 
        { 
            get => toDate;
            set
            {
                StringToDate = value?.ToString("dd/MM/yyyy");
                SetProperty(ref toDate, value);
            }
        }

        string stringToDate;

        public string StringToDate { get => stringToDate; set { SetProperty(ref stringToDate,value); } }

        string stringFromDate;

        public string StringFromDate { get => stringFromDate; set { SetProperty(ref stringFromDate, value); } }

        /// <summary>
        /// Taken once at construction and not refreshed in this class.
        /// </summary>
        DateTime maxDate = DateTime.Now;
        public DateTime MaxDate { get => maxDate; set {SetProperty(ref maxDate ,value); } }

        public string ToDateShow { get; set; }

        public SearchTransferViewModel()
        {
            ApplyFiltersCommand = new Command(() => ApplyFiltersCommandExecute());
            DeleteCommand = new Command(() => DeleteCommandExecute());
        }

        public void DeleteCommandExecute()
        {
            // The empty strings are replaced by null right after, because setting FromDate and
            // ToDate to null also clears their text copies.
            StringFromDate = StringToDate = "";
            Code = null;
            Name = null;
            FromDate = null;
            ToDate = null;
        }

        public void ApplyFiltersCommandExecute()
        {
            // Each exit sends "DismissPopup", so the listener closes the popup either way and has
            // to read IsValid to know whether to search.
            if(IsByTrackingToogled && string.IsNullOrEmpty(Code))
            {
                IsValid = false;
                MessagingCenter.Send<SearchTransferViewModel>(this, "DismissPopup");
                return;
            }

            if(!IsByTrackingToogled)
            {
                if (string.IsNullOrEmpty(Name))
                {
                    // Name mode accepts a name or at least one date; a single date passes on its
                    // own, e.g. FromDate set with ToDate null.
                    if(FromDate is null && ToDate is null)
                    { 
                        IsValid = false;
                        MessagingCenter.Send<SearchTransferViewModel>(this, "DismissPopup");
                        return;
                    }
                }
            }

            IsValid = true;
            MessagingCenter.Send<SearchTransferViewModel>(this, "DismissPopup");
        }
    }
}
