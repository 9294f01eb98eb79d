/*
 * Shows or hides a footer and slider on the summary page depending on scroll position. Reaching
 * the bottom grows the last grid row to 71 and shows the slider, enabled only when the accept
 * checkbox is checked; scrolling back up collapses the row and hides both. The size-changed
 * handler pins the footer visible when the content fits without scrolling and sets a flag that
 * makes the scroll handler ignore events. The shared bool fields let the handlers skip the scroll
 * event raised by their own row resizes. A tap handler opens an edit page chosen by payment way.
 */
using System;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using BeldaRo.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;

namespace BeldaRo.Views
{
    public partial class SummaryPage : ContentPage
    {
        /// <summary>
        /// withoutScroll is set only by stkMain_SizeChanged; scrollIsResize marks that the next
        /// scroll event was caused by a row resize here and should be skipped; resizeapply records
        /// that the hidden state was already applied.
        /// </summary>
        bool withoutScroll, scrollIsResize, resizeapply;
        double scrollAreaTmp;

        private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
        {
            var scrollView = sender as ScrollView;

            if (scrollView == null)
            {
                return;
            }

            if (withoutScroll)
            {
                return;
            }

            var scrollableHeight = scrollView.ContentSize.Height - scrollView.Height;
            var lastView = stkMain.Children.LastOrDefault() as View;
            // Flooring and subtracting 1 let a near-bottom position count as the end: content 1000
            // and view 600 give scrollEnd 399, so ScrollY 399.4 floors to 399 and matches.
            var scrollEnd = (int)Math.Floor(scrollableHeight - 1);
            var scrollY = (int)Math.Floor(e.ScrollY);

            if (scrollEnd <= scrollY)
            {
                if (!WrapperSlider.IsVisible && !scrollIsResize)
                {
                    // A positive stored height later tells the hide branch that the row was
                    // expanded by scrolling.
                    scrollAreaTmp = ScrollArea.Height;
                    scrollIsResize = true;

                    _lastRowDefinition.Height = new GridLength(71.0);

                    // Growing the row changes the content size, so the view is moved back to the
                    // last child; the call is not awaited.
                    scrollView.ScrollToAsync(lastView, ScrollToPosition.End, false);

                    resizeapply = false;

                    footer.IsVisible = true;
                    WrapperSlider.IsVisible = true;
                    WrapperSlider.IsEnabled = acceptCheck.IsChecked;
                    return;
                }
            }
            else
            {
                if (!scrollIsResize)
                {
                    if (WrapperSlider.IsVisible)
                    {
                        // Only the first hide after an expansion collapses the row, flagging the
                        // scroll event that collapse raises.
                        if (!resizeapply && scrollAreaTmp > 0)
                        {
                            scrollIsResize = true;

                            _lastRowDefinition.Height = new GridLength(0);
                            scrollAreaTmp = 0;
                        }

                        resizeapply = true;

                        footer.IsVisible = false;
                        WrapperSlider.IsVisible = false;
                        WrapperSlider.IsEnabled = false;
                        return;
                    }
                }
            }

            // A scroll event not handled above clears the flag, so each resize skips one event.
            if (scrollIsResize)
            {
                scrollIsResize = false;
                return;
            }
        }

        private void TapGestureRecognizer_Tapped_1(object sender, EventArgs e)
        {
            if (BindingContext is SummaryViewModel viewModel)
            {
                if (viewModel.SqlData != null)
                {
                    if (viewModel.SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup)
                    {
                        // True only when DeliveryType equals "W".
                        var isHomeDelivery = viewModel.SqlData.TranTypeId == (int)PaymentWayEnum.CashPickup ?
                                                viewModel.SqlData.DeliveryType.Equals("W") ? true : false : false;

                        Navigation.PushAsync(new CashPickupHomeDeliveryPage(isHomeDelivery, true));
                    }
                    else
                    {
                        Navigation.PushAsync(new RecipientBankPage(true));
                    }
                }
            }
        }

        private void stkMain_SizeChanged(object sender, EventArgs e)
        {
            try
            {
                if (ScrollArea.Children.Count() > 0)
                {
                    double scrollheigthBody = ((View)ScrollArea.Children[0]).Height;

                    // The body counts as fitting with 75 units of slack: area 500 and body 570
                    // fit.
                    if (ScrollArea.Height + 75 >= scrollheigthBody)
                    {
                        _lastRowDefinition.Height = new GridLength(71.0);
                        footer.IsVisible = true;
                        WrapperSlider.IsVisible = true;
                        withoutScroll = true;
                    }
                    else
                    {
                        _lastRowDefinition.Height = new GridLength(0);
                        footer.IsVisible = false;
                        WrapperSlider.IsVisible = false;
                        withoutScroll = false;
                    }
                }
            }
            catch (Exception exc)
            {
                // Errors are reported to App Center and not rethrown.
                Crashes.TrackError(exc);
            }
        }
    }
}
