using BeldaRo.Controls;
using BeldaRo.CustomForms;
using BeldaRo.Effects;
using BeldaRo.Localization;
using BeldaRo.Utils;
using BeldaRo.ViewModels;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using System;
using System.Diagnostics;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Xamarin.Forms.Device;

namespace BeldaRo.Views.PopUps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchTransferPopUp : Popup
    {
        public SearchTransferPopUp()
        {
            this.InitializeComponent();

            MessagingCenter.Subscribe<string>("FromAllPages", "ChangeLanguage", (s) =>
            {
                this.UpdateControls();
            });

            try
            {
                MessagingCenter.Subscribe<SearchTransferViewModel>((SearchTransferViewModel)BindingContext, "DismissPopup", (s) =>
                {
                    DismissPopup(s);
                });
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
            }

            this.UpdateControls();

            var width = Application.Current.MainPage.Width;
            var height = Application.Current.MainPage.Height;
            this.Size = new Size(width - 40, height - 50);

            if (width <= 435)
            {
                this.Bg_Label_Name.WidthRequest = 100;
                this.L2.WidthRequest = 100;
            }

            this.Bg_Label_Name.TextColor = Color.White;

            this.IconError.IsVisible = false;

            if (RuntimePlatform == Device.iOS)
            {
                this.fromDateEntry.IsReadOnly = true;
                this.toDateEntry.IsReadOnly = true;
            }
            else
            {
                this.fromDateEntry.IsReadOnly = false;
                this.toDateEntry.IsReadOnly = false;
            }
        }

        void UpdateControls(object s = null)
        {
            this.L1.Text = AppResources.Transfer_Search;
            this.Bg_Label_Name.Text = AppResources.SearchTransfer_Recipient_Name;
            this.Bg_Label_Tracking.Text = AppResources.SearchTransfer_Tracking;
            this.L2.Text = AppResources.SearchTransfer_Recipient_Name;
            this.L3.Text = AppResources.SearchTransfer_Recipient_Name;
            this.E1.Placeholder = AppResources.Transfer_PlaceHolder_Name;
            this.L4.Text = AppResources.Transfer_FromDate;
            this.L5.Text = AppResources.Transfer_ToDate;
            this.L6.Text = AppResources.SearchTransfer_Tracking_Code;
            this.trackingEntry.Placeholder = AppResources.Transfer_PlaceHolder_Code;
            this.L7.Text = AppResources.SearchTransfer_Delete_Filters;
            this.SEARCH_Label.Text = AppResources.Transfer_Search;
        }

        void DismissPopup(SearchTransferViewModel s = null)
        {
            if (s.IsValid)
            {
                this.Dismiss(s);
            }
            else
            {
                this.Dismiss(null);
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            this.Dismiss(null);
        }

        private void FromDatePicker_Focused(object sender, FocusEventArgs e)
        {
            if (RuntimePlatform == Device.Android)
            {
                this.fromDateEntry.CursorPosition = 0;
            }

            this.fromDateEntry.Unfocus();
            this.FromDatePicker.Open();
        }

        private void ToDatePicker_Focused(object sender, FocusEventArgs e)
        {
            if (RuntimePlatform == Device.Android)
            {
                this.toDateEntry.CursorPosition = 0;
            }

            this.toDateEntry.Unfocus();
            this.ToDatePicker.Open();
        }

        private void _switchSearchMode_Toggled(object sender, ToggledEventArgs e)
        {
            this.L2.Text = ((SearchTransferViewModel)BindingContext).IsByTrackingToogled?
                AppResources.SearchTransfer_Tracking:
                AppResources.SearchTransfer_Recipient_Name;

            ((SearchTransferViewModel)BindingContext).Code = ((SearchTransferViewModel)BindingContext)
                .IsByTrackingToogled? string.Empty: ((SearchTransferViewModel)BindingContext).Code;


            ((SearchTransferViewModel)BindingContext).FromDate = ((SearchTransferViewModel)BindingContext)
                .IsByTrackingToogled ? null : ((SearchTransferViewModel)BindingContext).FromDate;

            ((SearchTransferViewModel)BindingContext).ToDate = ((SearchTransferViewModel)BindingContext)
                .IsByTrackingToogled ? null : ((SearchTransferViewModel)BindingContext).ToDate;

            ((SearchTransferViewModel)BindingContext).DeleteCommandExecute();

            this.Bg_Label_Name.TextColor = ((SearchTransferViewModel)BindingContext)
                .IsByTrackingToogled? Color.Black:Color.White;

            this.Bg_Label_Tracking.TextColor = ((SearchTransferViewModel)BindingContext)
                .IsByTrackingToogled ? Color.White : Color.Black;
        }

        private void ToDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                this.toDateEntry.Effects.Add(new NoKeyboardEffect());
                ((SearchTransferViewModel)this.BindingContext).ToDate = e.NewDate;
            }
            catch (Exception ex)
            {
#if DEBUG
                Debug.WriteLine(ex.Message);
#else
                Crashes.TrackError(ex);
#endif
            }
        }

        private void ToDatePicker_OkButton()
        {
            try
            {
                this.toDateEntry.Effects.Add(new NoKeyboardEffect());
                ((SearchTransferViewModel)this.BindingContext).ToDate = ToDatePicker.Date;
            }
            catch (Exception ex)
            {
#if DEBUG
                Debug.WriteLine(ex.Message);
#else
                Crashes.TrackError(ex);
#endif
            }
        }

        private void FromDatePicker_OkButton()
        {
            try
            {
                this.fromDateEntry.Effects.Add(new NoKeyboardEffect());
                ((SearchTransferViewModel)this.BindingContext).FromDate = FromDatePicker.Date;
            }
            catch (Exception ex)
            {
#if DEBUG
                Debug.WriteLine(ex.Message);
#else
                Crashes.TrackError(ex);
#endif
            }
        }

        private void FromDatePicker_DateSelected(object sender, DateChangedEventArgs e)
        {
            try
            {
                this.fromDateEntry.Effects.Add(new NoKeyboardEffect());
                ((SearchTransferViewModel)this.BindingContext).FromDate = e.NewDate;
            }
            catch (Exception ex)
            {
#if DEBUG
                Debug.WriteLine(ex.Message);
#else
                Crashes.TrackError(ex);
#endif
            }
        }

        private void TapGestureRecognizer_Tapped_2(object sender, EventArgs e)
        {
            FromDatePicker.Open();
        }

        private void TapGestureRecognizer_Tapped_3(object sender, EventArgs e)
        {
            ToDatePicker.Open();
        }

        private void CustomEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(this.trackingEntry.Text))
            {
                this.IconError.IsVisible = true;
            }

            if (string.IsNullOrWhiteSpace(this.trackingEntry.Text))
            {
                this.IconError.IsVisible = false;
            }
        }
    }
}
