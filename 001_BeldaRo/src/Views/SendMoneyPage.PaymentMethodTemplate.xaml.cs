/*
 * Builds, in code rather than XAML, the row template for a list of payment methods on the
 * send-money page. Each row is a single 35-unit-high grid, 400 wide and centered, with an icon
 * column, a name column and a fee column. Every view binds to a property of the row's item, so the
 * item needs BankImg, CardImg, ShowBankImg, ShowCardImg, SenderPaymentMethodName, FeeAmountLabel,
 * IsAvailable and ColorAvailable.
 */
using BeldaRo.Views.Interface;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Views
{
	public partial class SendMoneyPage : ContentPage, IBackPage
    {
		private DataTemplate CreatePaymentMethodTemplate ()
		{
			// The factory lambda runs for each row that is created, so every row gets its own grid
			// and views and nothing is shared between rows.
			return new DataTemplate (() =>
			{
				var grid = new Grid
				{
					RowSpacing = 0,
					HorizontalOptions = LayoutOptions.Center,
					WidthRequest = 400
				};
				grid.RowDefinitions.Add (new RowDefinition { Height = new GridLength (35) });
				// The icon column is fixed at 33 units. The name column sizes to its text, and the
				// fee column takes the remaining width, which is why the fee text is end-aligned.
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (33) });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
				grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });

				var bankImage = new Image
				{
					Aspect = Aspect.AspectFit,
					HeightRequest = 30
				};
				Grid.SetRow (bankImage, 0);
				Grid.SetColumn (bankImage, 0);
				bankImage.SetBinding (Image.SourceProperty, "BankImg", BindingMode.TwoWay);
				bankImage.SetBinding (VisualElement.IsVisibleProperty, "ShowBankImg", BindingMode.TwoWay);
				// ColorAvailable tints the icon, and the two labels use it as their text color, so
				// one item value colors the whole row.
				bankImage.SetBinding (IconTintColorEffect.TintColorProperty, "ColorAvailable");
				grid.Children.Add (bankImage);

				var cardImage = new Image
				{
					Aspect = Aspect.AspectFit,
					HeightRequest = 30
				};
				Grid.SetRow (cardImage, 0);
				// The card image shares cell (0,0) with the bank image. ShowBankImg and
				// ShowCardImg decide which of them is shown, and if both are true the two images
				// overlap.
				Grid.SetColumn (cardImage, 0);
				cardImage.SetBinding (Image.SourceProperty, "CardImg", BindingMode.TwoWay);
				cardImage.SetBinding (VisualElement.IsVisibleProperty, "ShowCardImg", BindingMode.TwoWay);
				cardImage.SetBinding (IconTintColorEffect.TintColorProperty, "ColorAvailable");
				grid.Children.Add (cardImage);

				var nameLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.Start,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
					FontFamily = "MontserratMedium"
				};
				Grid.SetRow (nameLabel, 0);
				Grid.SetColumn (nameLabel, 1);
				nameLabel.SetBinding (Label.TextProperty, "SenderPaymentMethodName", BindingMode.TwoWay);
				nameLabel.SetBinding (Label.TextColorProperty, "ColorAvailable");
				AutomationProperties.SetIsInAccessibleTree (nameLabel, true);
				// The accessible name and help text both use the method name, so a screen reader
				// announces the same text the label shows.
				nameLabel.SetBinding (AutomationProperties.NameProperty, "SenderPaymentMethodName", BindingMode.TwoWay);
				nameLabel.SetBinding (AutomationProperties.HelpTextProperty, "SenderPaymentMethodName", BindingMode.TwoWay);
				grid.Children.Add (nameLabel);

				var feeLabel = new Label
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalTextAlignment = TextAlignment.End,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					LineBreakMode = LineBreakMode.NoWrap,
					FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
					FontFamily = "MontserratMedium"
				};
				Grid.SetRow (feeLabel, 0);
				Grid.SetColumn (feeLabel, 2);
				feeLabel.SetBinding (Label.TextProperty, "FeeAmountLabel", BindingMode.TwoWay);
				feeLabel.SetBinding (Label.TextColorProperty, "ColorAvailable");
				// Only the fee is hidden when IsAvailable is false. The icons and name stay
				// visible.
				feeLabel.SetBinding (VisualElement.IsVisibleProperty, "IsAvailable", BindingMode.TwoWay);
				AutomationProperties.SetIsInAccessibleTree (feeLabel, true);
				feeLabel.SetBinding (AutomationProperties.NameProperty, "FeeAmountLabel", BindingMode.TwoWay);
				feeLabel.SetBinding (AutomationProperties.HelpTextProperty, "FeeAmountLabel", BindingMode.TwoWay);
				grid.Children.Add (feeLabel);

				return grid;
			});
		}
	}
}
