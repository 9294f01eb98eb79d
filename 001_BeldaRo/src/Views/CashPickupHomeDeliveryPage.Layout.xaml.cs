/*
 * Holds the code-built layout for the cash pickup page. InitializeComponent creates the controls,
 * binds them by property name to a new CashPickupHomeDeliveryViewModel, and keeps references to
 * the ones the page's other code handles. Translate and ResourceValue supply localized strings and
 * application resources during that build.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.ViewModels;
using BeldaRo.Models;
using BeldaRo.Controls;
using BeldaRo.Converters;
using BeldaRo.CustomForms;
using BeldaRo.Extensions;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.Effects;

namespace BeldaRo.Views
{
	public partial class CashPickupHomeDeliveryPage : ContentPage, Views.Interface.IBackPage
	{
		/// <summary>
		/// References kept for the page's other code, such as the city entry's focus and text
		/// handlers.
		/// </summary>
		private CashPickupHomeDeliveryPage CashPickupContent;
		private HeaderNavigationSignInUpPage header;
		private Label cityentrytitle, ErrorLabel, ErrorLabel2, payertitle;
		private CustomEntry cityEntry;
		private Image IconError, IconClear;
		private NavigationButton SkipButton;

		/// <summary>
		/// Builds the page in code; converters and styles go into Resources first. Rows 2 and 3 of
		/// the content grid are shared by the cities, payers and error views, each shown by its own
		/// flag.
		/// </summary>
		private void InitializeComponent()
		{
			CashPickupContent = this;
			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
			Shell.SetNavBarIsVisible(this, false);
			Shell.SetTabBarIsVisible(this, false);
			BindingContext = new CashPickupHomeDeliveryViewModel();

			var booleanNegateConverter = new BooleanNegateConverter();
			var dataSourceConverter = new DataSourceConverter<Data.Payer.PayerOutput.PayerOutput>();
			Resources.Add("booleanNegateConverter", booleanNegateConverter);
			Resources.Add("dataSourceConverter", dataSourceConverter);

			var buttonsContainer = new Style(typeof(Grid));
			buttonsContainer.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = ResourceValue("White80") });
			buttonsContainer.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });
			Resources.Add("ButtonsContainer", buttonsContainer);

			var mainGrid = new Grid { Margin = new Thickness(0) };
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
			mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			// Header
			header = new HeaderNavigationSignInUpPage();
			Grid.SetRow(header, 0);
			header.Title = Translate("CashPickup_Title");
			header.SetBinding(HeaderNavigationSignInUpPage.HelpCommandProperty, new Binding("HelpCommand"));
			header.SetValue(HeaderNavigationSignInUpPage.ImageProperty, "ic_close.png");
			header.SetBinding(HeaderNavigationSignInUpPage.CloseCommandProperty, new Binding("CloseCommand"));
			AutomationProperties.SetIsInAccessibleTree(header, false);
			header.SetValue(HeaderNavigationSignInUpPage.ShowsProgressProperty, true);
			mainGrid.Children.Add(header);

			// Content
			var contentGrid = new Grid { Margin = new Thickness(0) };
			Grid.SetRow(contentGrid, 1);
			for (int i = 0; i < 4; i++)
				contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

			cityentrytitle = new Label
			{
				Text = Translate("CashPickup_Label"),
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(20, 10, 20, -15),
				FontFamily = "MontserratSemiBold",
				TextColor = (Color)ResourceValue("CharcoalGray"),
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			AutomationProperties.SetIsInAccessibleTree(cityentrytitle, true);
			AutomationProperties.SetName(cityentrytitle, Translate("CashPickup_Label"));
			AutomationProperties.SetHelpText(cityentrytitle, Translate("CashPickup_Label"));
			Grid.SetRow(cityentrytitle, 0);
			contentGrid.Children.Add(cityentrytitle);

			cityEntry = new CustomEntry();
			Grid.SetRow(cityEntry, 1);
			cityEntry.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsEnabledCityEntry", BindingMode.TwoWay));
			cityEntry.BackgroundColor = Color.Transparent;
			cityEntry.HeightRequest = 50;
			cityEntry.Margin = new Thickness(20, 20, 20, 0);
			cityEntry.Placeholder = Translate("CashPickup_PlaceHolder");
			AutomationProperties.SetIsInAccessibleTree(cityEntry, true);
			AutomationProperties.SetName(cityEntry, Translate("CashPickup_PlaceHolder"));
			AutomationProperties.SetHelpText(cityEntry, Translate("CashPickup_PlaceHolder"));
			cityEntry.Focused += cityEntry_Focused;
			cityEntry.Unfocused += cityEntry_Unfocused;
			cityEntry.SetBinding(Entry.TextProperty, new Binding("CityEntry"));
			cityEntry.TextChanged += cityEntry_TextChanged;
			cityEntry.SetValue(CustomEntry.CornerRadiusProperty, 8);
			cityEntry.SetBinding(CustomEntry.BorderColorProperty, new Binding("BorderColorCity", BindingMode.TwoWay));
			cityEntry.SetValue(CustomEntry.BorderThicknessProperty, 1);
			cityEntry.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Entry));
			cityEntry.FontFamily = "MontserratMedium";
			cityEntry.TextColor = (Color)ResourceValue("CharcoalGray");
			var stoppedTyping = new UserStoppedTypingBehavior
			{
				MinimumLengthThreshold = 4,
				StoppedTypingTimeThreshold = 600
			};
			stoppedTyping.SetBinding(UserStoppedTypingBehavior.CommandProperty, new Binding("UserStoppedTypingCommand"));
			cityEntry.Behaviors.Add(stoppedTyping);
			contentGrid.Children.Add(cityEntry);

			IconError = new Image
			{
				Source = ImageSource.FromFile("ic_cancel"),
				HeightRequest = 25,
				WidthRequest = 25,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 22, 25, 0)
			};
			IconError.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotExists", BindingMode.TwoWay));
			Grid.SetRow(IconError, 1);
			var errorTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			errorTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearCommand"));
			IconError.GestureRecognizers.Add(errorTap);
			contentGrid.Children.Add(IconError);

			IconClear = new Image
			{
				Source = ImageSource.FromFile("ic_cancel"),
				HeightRequest = 25,
				WidthRequest = 25,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 22, 25, 0)
			};
			IconClear.SetBinding(VisualElement.IsVisibleProperty, new Binding("Searching", BindingMode.TwoWay));
			IconTintColorEffect.SetTintColor(IconClear, (Color)ResourceValue("RollingStone"));
			Grid.SetRow(IconClear, 1);
			var clearTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			clearTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ClearCommand"));
			IconClear.GestureRecognizers.Add(clearTap);
			contentGrid.Children.Add(IconClear);

			// Cities found
			var citiesScroll = new ScrollView();
			Grid.SetRow(citiesScroll, 2);
			citiesScroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("HaveResults", BindingMode.TwoWay));
			var citiesLayout = new StackLayout { Margin = new Thickness(20, 0) };
			citiesLayout.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Cities", BindingMode.TwoWay));
			BindableLayout.SetItemTemplate(citiesLayout, CityItemTemplate);
			citiesScroll.Content = citiesLayout;
			contentGrid.Children.Add(citiesScroll);

			ErrorLabel = new Label
			{
				TextColor = (Color)ResourceValue("Monza"),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				FontFamily = "MontserratMedium",
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Margin = new Thickness(20, 0)
			};
			Grid.SetRow(ErrorLabel, 2);
			ErrorLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotExists", BindingMode.TwoWay));
			ErrorLabel.SetBinding(Label.TextProperty, new Binding("ErrorMessage", BindingMode.TwoWay));
			contentGrid.Children.Add(ErrorLabel);

			ErrorLabel2 = new Label
			{
				TextColor = (Color)ResourceValue("CharcoalGray"),
				Text = Translate("CashPickup_Error"),
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				FontFamily = "MontserratMedium",
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				Margin = new Thickness(20, 0)
			};
			Grid.SetRow(ErrorLabel2, 3);
			ErrorLabel2.SetBinding(VisualElement.IsVisibleProperty, new Binding("NotExists", BindingMode.TwoWay));
			contentGrid.Children.Add(ErrorLabel2);

			// Payers
			var payersLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				Orientation = StackOrientation.Vertical
			};
			Grid.SetRow(payersLayout, 2);
			payersLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payers", BindingMode.TwoWay, dataSourceConverter));

			payertitle = new Label { Text = Translate("CashPickup_Label2") };
			payertitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payers", BindingMode.TwoWay, dataSourceConverter));
			AutomationProperties.SetIsInAccessibleTree(payertitle, true);
			AutomationProperties.SetName(payertitle, Translate("CashPickup_Label2"));
			AutomationProperties.SetHelpText(payertitle, Translate("CashPickup_Label2"));
			payertitle.HorizontalOptions = LayoutOptions.FillAndExpand;
			payertitle.Margin = new Thickness(20, 10, 20, 0);
			payertitle.FontFamily = "MontserratSemiBold";
			payertitle.TextColor = (Color)ResourceValue("CharcoalGray");
			payertitle.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
			payersLayout.Children.Add(payertitle);

			var payersScroll = new ScrollView
			{
				Margin = new Thickness(0),
				Padding = new Thickness(0, 5, 0, 25),
				VerticalOptions = LayoutOptions.Start
			};
			payersScroll.SetBinding(VisualElement.IsVisibleProperty, new Binding("Payers", BindingMode.TwoWay, dataSourceConverter));
			var payersItems = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(0),
				Padding = new Thickness(20, 0)
			};
			payersItems.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("Payers", BindingMode.TwoWay));
			BindableLayout.SetItemTemplate(payersItems, new DataTemplate(LoadDataTemplate));
			payersScroll.Content = payersItems;
			payersLayout.Children.Add(payersScroll);
			contentGrid.Children.Add(payersLayout);
			mainGrid.Children.Add(contentGrid);

			// Buttons
			var bottomLayout = new StackLayout { Spacing = 22 };
			Grid.SetRow(bottomLayout, 2);
			var buttonsGrid = new Grid
			{
				Padding = new Thickness(16, 8),
				Style = buttonsContainer
			};
			buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			buttonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			SkipButton = new NavigationButton();
			Grid.SetColumn(SkipButton, 0);
			Grid.SetColumnSpan(SkipButton, 2);
			SkipButton.SetValue(NavigationButton.BackgroundSettingProperty, ButtonBackgroundSetting.White);
			AutomationProperties.SetIsInAccessibleTree(SkipButton, true);
			AutomationProperties.SetName(SkipButton, Translate("Common_BackButton"));
			AutomationProperties.SetHelpText(SkipButton, Translate("Common_BackButton"));
			SkipButton.SetBinding(NavigationButton.CommandProperty, new Binding("BackCommand"));
			SkipButton.Text = (string)((IMarkupExtension)new TranslateExtension
			{
				LetterCase = Enums.LetterCase.Upper,
				Text = "Common_BackButton"
			}).ProvideValue(null);
			buttonsGrid.Children.Add(SkipButton);
			bottomLayout.Children.Add(buttonsGrid);
			mainGrid.Children.Add(bottomLayout);

			Content = mainGrid;
		}

		private static string Translate(string key)
		{
			// Runs TranslateExtension directly with no service provider and returns the localized
			// string for the key.
			return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		/// <summary>
		/// Throws if the key is missing from application resources.
		/// </summary>
		private static object ResourceValue(string key)
		{
			return Application.Current.Resources[key];
		}
	}
}
