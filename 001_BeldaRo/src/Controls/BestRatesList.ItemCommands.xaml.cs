/*
 * Gives a best-rates list a default row layout and gives each BestRateViewModel item a tap
 * command. Whenever the bound items change, OnPropertyChanged fills any empty SelectedCommand with
 * ItemSelectedCommand. When either bindable property changes, ResetItemsSource clears and restores
 * ItemsSource so the list is rebound and that filling runs again. Rows come from CreateItemView,
 * whose TouchEffect binding runs the tapped item's own SelectedCommand.
 */
using Xamarin.Forms.Xaml;
using System.Linq;
using BeldaRo.ViewModels;
using Xamarin.Forms;
using System.Collections.Generic;
using Xamarin.CommunityToolkit.Effects;

namespace BeldaRo.Controls
{
    public partial class BestRatesList : CollectionView
    {
        #region Properties

        /// <summary>
        /// Registered under the ItemSelectedCommand name; any change to it rebinds the items
        /// through ResetItemsSource.
        /// </summary>
        public static readonly BindableProperty ItemClickedCommandProperty =
            BindableProperty.Create(nameof(ItemSelectedCommand), typeof(Command<BestRateViewModel>), typeof(BestRatesList),
                propertyChanged: ResetItemsSource);

        /// <summary>
        /// Changing this value also rebinds the items through ResetItemsSource.
        /// </summary>
        public static readonly BindableProperty ItemClickedCommandParameterProperty =
            BindableProperty.Create(nameof(ItemSelectedCommandParameter), typeof(IEnumerable<BestRateViewModel>), typeof(BestRatesList),
                propertyChanged: ResetItemsSource);
        #endregion

        #region Bindable Properties Callbacks

        /// <summary>
        /// Shared change callback for both bindable properties, so a new command reaches items that
        /// are already bound.
        /// </summary>
        private static void ResetItemsSource(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is BestRatesList rv)
            {
                var items = rv.ItemsSource;

                // Setting null and then restoring gives ItemsSource two changes, even when the
                // list object is the same. The view re-reads its items, and OnPropertyChanged runs
                // its command filling again.
                rv.ItemsSource = null;
                rv.ItemsSource = items;

                var itemClickedCommand = rv.ItemSelectedCommand;

                // With no items bound there is nothing to assign; the command is applied to items
                // when the item list is set.
                if (rv.ItemsSource == null)
                    return;

                // Cast throws InvalidCastException if any item is not a BestRateViewModel, so the
                // bound list must hold only those.
                foreach (var bestRateViewModel in rv.ItemsSource.Cast<BestRateViewModel>())
                {
                    // ??= keeps commands that are already set. An item holding command A keeps A
                    // when ItemSelectedCommand becomes B; only items with no command get B.
                    bestRateViewModel.SelectedCommand ??= itemClickedCommand;
                }
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only an ItemsSource change to a non-null list needs work, so the null assignment in
            // ResetItemsSource returns here.
            if (propertyName != ItemsSourceProperty.PropertyName || ItemsSource == null)
                return;

            foreach (var bestRateViewModel in ItemsSource.Cast<BestRateViewModel>())
                bestRateViewModel.SelectedCommand ??= ItemSelectedCommand;
        }
        #endregion

        #region Item Template

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // A template supplied by the caller is kept. The built-in one is used only when none
            // is set by the time the list gets a parent.
            if (ItemTemplate == null)
                ItemTemplate = new DataTemplate(CreateItemView);
        }

        private static object CreateItemView()
        {
            // Five columns hold the origin logo, origin code, rate, destination code and
            // destination logo. The middle Star column takes the spare width, and the second row
            // holds the detail text under the rate.
            var grid = new Grid
            {
                Padding = new Thickness(12, 8),
                ColumnSpacing = 8,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // The row's binding context is its item, so a tap runs that item's SelectedCommand.
            grid.SetBinding(TouchEffect.CommandProperty, nameof(BestRateViewModel.SelectedCommand));

            var rateLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // N2 rounds to two decimals: a rate of 4.9735 shows as 4.97 in a culture that uses a
            // dot separator.
            rateLabel.SetBinding(Label.TextProperty, nameof(BestRateViewModel.FxRate), stringFormat: "{0:N2}");

            var oriLogo = new Image { WidthRequest = 24, HeightRequest = 24, Aspect = Aspect.AspectFit };
            oriLogo.SetBinding(Image.SourceProperty, nameof(BestRateViewModel.OriCurrencyLogoUrl));

            var destLogo = new Image { WidthRequest = 24, HeightRequest = 24, Aspect = Aspect.AspectFit };
            destLogo.SetBinding(Image.SourceProperty, nameof(BestRateViewModel.DestCurrencyLogoUrl));

            var oriCurrencyLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            oriCurrencyLabel.SetBinding(Label.TextProperty, nameof(BestRateViewModel.OriCurrency));

            var destCurrencyLabel = new Label { VerticalTextAlignment = TextAlignment.Center };
            destCurrencyLabel.SetBinding(Label.TextProperty, nameof(BestRateViewModel.DestCurrency));

            var rateDetailLabel = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Shows the same rate with four decimals, so 4.9735 gives "1 = 4.9735".
            rateDetailLabel.SetBinding(Label.TextProperty, nameof(BestRateViewModel.FxRate), stringFormat: "1 = {0:N4}");

            grid.Children.Add(oriLogo, 0, 0);
            grid.Children.Add(oriCurrencyLabel, 1, 0);
            grid.Children.Add(rateLabel, 2, 0);
            grid.Children.Add(destCurrencyLabel, 3, 0);
            grid.Children.Add(destLogo, 4, 0);
            // Column 2, row 1 places the detail text directly below the main rate.
            grid.Children.Add(rateDetailLabel, 2, 1);

            return grid;
        }
        #endregion
    }
}
