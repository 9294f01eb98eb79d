/*
 * Builds the recipients page in code as a four-row grid: header, then either the new-recipient
 * button or the select label (switched by FromTransferProcess), the bound recipient list with its
 * lazily loaded item template, and a back button.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BeldaRo.Controls;
using BeldaRo.Converters;
using BeldaRo.Enums;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    public partial class RecipientsPage : ContentPage, IBackPage
    {

        private void InitializeComponent()
        {
            var booleanNegateConverter = new BooleanNegateConverter();

            var buttonsContainerStyle = new Style(typeof(Grid));
            buttonsContainerStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = GetStaticResource("White80") });
            buttonsContainerStyle.Setters.Add(new Setter { Property = Grid.ColumnSpacingProperty, Value = 16d });

            RecipientsContent = this;
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            BackgroundColor = Color.White;
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            Resources.Add("booleanNegateConverter", booleanNegateConverter);
            Resources.Add("ButtonsContainer", buttonsContainerStyle);

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            header = new HeaderNavigationSignInUpPage();
            Grid.SetRow(header, 0);
            header.Title = Translate("Recipients_Title");
            header.SetBinding(HeaderNavigationSignInUpPage.HelpCommandProperty, new Binding("HelpCommand"));
            header.SetBinding(HeaderNavigationSignInUpPage.CloseCommandProperty, new Binding("CloseCommand"));
            header.SetValue(HeaderNavigationSignInUpPage.ImageProperty, "ic_close.png");
            AutomationProperties.SetIsInAccessibleTree(header, false);
            header.SetValue(HeaderNavigationSignInUpPage.ShowsProgressProperty, false);
            mainGrid.Children.Add(header);

            var newRecipientContainer = new StackLayout
            {
                Margin = new Thickness(16, 10, 16, 16),
                Spacing = 0,
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(newRecipientContainer, 1);
            newRecipientContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("FromTransferProcess", BindingMode.TwoWay));

            L1 = new Label
            {
                Text = Translate("TransferRecipientInfo_TitleLabel"),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Center,
                FontFamily = "MontserratBold",
                TextColor = (Color)GetStaticResource("CharcoalGray"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            };
            AutomationProperties.SetIsInAccessibleTree(L1, true);
            L1.SetBinding(AutomationProperties.NameProperty, new Binding("TransferRecipientInfo_TitleLabel"));
            L1.SetBinding(AutomationProperties.HelpTextProperty, new Binding("TransferRecipientInfo_TitleLabel"));
            newRecipientContainer.Children.Add(L1);

            var newRecipientFrame = new Frame
            {
                HasShadow = false,
                BorderColor = (Color)GetStaticResource("FunGreen"),
                BackgroundColor = (Color)GetStaticResource("FunGreen"),
                Margin = new Thickness(0, 10, 0, 0),
                Padding = new Thickness(0),
                HeightRequest = 40,
                CornerRadius = 8
            };
            var newRecipientTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            newRecipientTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("NewCommand"));
            newRecipientFrame.GestureRecognizers.Add(newRecipientTap);

            var newRecipientContent = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            newRecipientContent.Children.Add(new Image
            {
                Source = ImageSource.FromFile("ic_new_recipient.png"),
                HeightRequest = 25,
                WidthRequest = 25,
                Aspect = Aspect.AspectFill
            });

            L2 = new Label
            {
                Margin = new Thickness(10, 0, 0, 0),
                TextColor = Color.White,
                Text = Translate("TransferRecipientInfo_NewRecipientButtonLabel"),
                TextTransform = TextTransform.Uppercase,
                VerticalOptions = LayoutOptions.Center,
                FontFamily = "MontserratBold",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            AutomationProperties.SetIsInAccessibleTree(L2, true);
            AutomationProperties.SetName(L2, Translate("TransferRecipientInfo_NewRecipientButtonLabel"));
            AutomationProperties.SetHelpText(L2, Translate("TransferRecipientInfo_NewRecipientButtonLabel"));
            newRecipientContent.Children.Add(L2);

            newRecipientFrame.Content = newRecipientContent;
            newRecipientContainer.Children.Add(newRecipientFrame);
            mainGrid.Children.Add(newRecipientContainer);

            selectLabel = new Label
            {
                Margin = new Thickness(20, 10, 10, 0),
                Text = Translate("Recipients_SelectLabel"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                FontFamily = "MontserratSemiBold",
                TextColor = (Color)GetStaticResource("CharcoalGray80"),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(selectLabel, 1);
            AutomationProperties.SetIsInAccessibleTree(selectLabel, true);
            AutomationProperties.SetName(selectLabel, Translate("Recipients_SelectLabel"));
            AutomationProperties.SetHelpText(selectLabel, Translate("Recipients_SelectLabel"));
            selectLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("FromTransferProcess", BindingMode.TwoWay, booleanNegateConverter));
            mainGrid.Children.Add(selectLabel);

            var recipientsContainer = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(recipientsContainer, 2);

            RecipientList = new CollectionView
            {
                Margin = new Thickness(0),
                SelectionMode = SelectionMode.None,
                ItemSizingStrategy = ItemSizingStrategy.MeasureAllItems,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical) { ItemSpacing = 0 }
            };
            RecipientList.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Recipients", BindingMode.TwoWay));
            RecipientList.SetBinding(SelectableItemsView.SelectedItemProperty, new Binding("SelectedRecipient", BindingMode.TwoWay));

            var recipientTemplate = new DataTemplate();
            var recipientTemplateLoader = new cb
            {
                parentValues = new object[] { recipientTemplate, RecipientList, recipientsContainer, mainGrid, this },
                root = this
            };
            ((Xamarin.Forms.Internals.IDataTemplate)recipientTemplate).LoadTemplate = recipientTemplateLoader.LoadDataTemplate;
            RecipientList.ItemTemplate = recipientTemplate;
            recipientsContainer.Children.Add(RecipientList);
            mainGrid.Children.Add(recipientsContainer);

            var buttonsContainer = new StackLayout { Spacing = 22 };
            Grid.SetRow(buttonsContainer, 3);
            buttonsContainer.SetBinding(VisualElement.IsVisibleProperty, new Binding("FromTransferProcess", BindingMode.TwoWay));

            var buttonsGrid = new Grid
            {
                Padding = new Thickness(16, 8),
                Style = buttonsContainerStyle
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
            SkipButton.Text = Translate("Common_BackButton", LetterCase.Upper);
            buttonsGrid.Children.Add(SkipButton);

            buttonsContainer.Children.Add(buttonsGrid);
            mainGrid.Children.Add(buttonsContainer);

            Content = mainGrid;
        }

        private static object GetStaticResource(string key)
        {
            return Application.Current.Resources[key];
        }

        private static string Translate(string key, LetterCase? letterCase = null)
        {
            var translate = new BeldaRo.Extensions.TranslateExtension { Text = key };
            if (letterCase.HasValue)
                translate.LetterCase = letterCase.Value;
            // The markup extension is called with a null service provider, so it gets no XAML
            // context.
            return (string)((IMarkupExtension)translate).ProvideValue(null);
        }

    }
}
