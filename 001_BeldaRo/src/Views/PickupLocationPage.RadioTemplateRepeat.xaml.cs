/*
 * Builds in code the control template for a selectable card shaped like a radio button: a
 * MaterialCard holds a CustomFrame, which holds a two-column grid with the radio images on the
 * left and a ContentPresenter for the templated content on the right. Four elements are registered
 * by name in a NameScope on the card, and the "Checked" and "Unchecked" visual states on the card
 * reach them through those names. The states change border colours and switch which radio image is
 * shown. GetResourceColor resolves the card's starting background colour, searching parentValues
 * before the application resources.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using XF.Material.Forms.UI;
using BeldaRo.CustomForms;
using BeldaRo.Views.Interface;

namespace BeldaRo.Views
{
    public partial class PickupLocationPage : ContentPage, IBackPage
    {
        private sealed partial class bw
        {
            /// <summary>
            /// Each call builds a new tree and returns its root card, so every templated item gets
            /// its own elements and its own name scope.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var card = new MaterialCard();
                var cardFrame = new CustomFrame();
                var layoutGrid = new Grid();
                var radioGrid = new Grid();
                var checkBorder = new Image();
                var check = new Image();
                var presenter = new ContentPresenter();

                // Setter.TargetName is resolved through the name scope of the element that carries
                // the visual states. The names therefore go into a scope attached to the card, or
                // the state setters could not find "cFrame", "Check" or "CheckBorder".
                var nameScope = new NameScope();
                NameScope.SetNameScope(card, nameScope);
                RegisterName(nameScope, "mCard", card);
                RegisterName(nameScope, "cFrame", cardFrame);
                RegisterName(nameScope, "CheckBorder", checkBorder);
                RegisterName(nameScope, "Check", check);

                card.Margin = new Thickness(0, 3, 0, 0);
                // Path "." with a TemplatedParent source makes the card's BindingContext the
                // control this template is applied to, so bindings in the presented content see
                // that control.
                card.SetBinding(BindableObject.BindingContextProperty,
                    new Binding(".", source: RelativeBindingSource.TemplatedParent));
                card.Padding = new Thickness(0);
                // This is read once, when the template loads, and is not a dynamic reference. Both
                // visual states later set the card background to one literal colour, replacing
                // this value once either state is applied.
                card.BackgroundColor = GetResourceColor("LightRadioButtonColor");
                card.BorderColor = Color.White;
                card.CornerRadius = 8f;
                card.HasShadow = true;
                card.SetValue(MaterialCard.ElevationProperty, 4d);
                card.HeightRequest = 175;
                card.HorizontalOptions = LayoutOptions.FillAndExpand;
                card.VerticalOptions = LayoutOptions.Start;
                card.IsClippedToBounds = true;

                // Checked and Unchecked set the same target and property pairs. Moving in either
                // direction therefore overwrites everything the other state set.
                var checkedState = new VisualState { Name = "Checked" };
                checkedState.Setters.Add(CreateSetter("mCard", Frame.BorderColorProperty, Color.FromHex("#57B04C")));
                checkedState.Setters.Add(CreateSetter("mCard", Frame.HasShadowProperty, true));
                checkedState.Setters.Add(CreateSetter("mCard", MaterialCard.ElevationProperty, 4d));
                checkedState.Setters.Add(CreateSetter("mCard", Layout.IsClippedToBoundsProperty, true));
                checkedState.Setters.Add(CreateSetter("mCard", VisualElement.BackgroundColorProperty, Color.FromHex("#fffefc")));
                checkedState.Setters.Add(CreateSetter("cFrame", Frame.BorderColorProperty, Color.FromHex("#57B04C")));
                checkedState.Setters.Add(CreateSetter("Check", VisualElement.IsVisibleProperty, true));
                checkedState.Setters.Add(CreateSetter("CheckBorder", VisualElement.IsVisibleProperty, false));

                // Only the inner frame's unchecked border colour depends on the platform: Android
                // gets Transparent, iOS gets a literal colour, and any other platform gets
                // Color.Default.
                Color uncheckedFrameBorderColor;
                if (Device.RuntimePlatform == Device.Android)
                    uncheckedFrameBorderColor = Color.Transparent;
                else if (Device.RuntimePlatform == Device.iOS)
                    uncheckedFrameBorderColor = Color.FromHex("#fffefc");
                else
                    uncheckedFrameBorderColor = Color.Default;

                var uncheckedState = new VisualState { Name = "Unchecked" };
                uncheckedState.Setters.Add(CreateSetter("mCard", Frame.BorderColorProperty, Color.White));
                uncheckedState.Setters.Add(CreateSetter("mCard", Frame.HasShadowProperty, true));
                uncheckedState.Setters.Add(CreateSetter("mCard", MaterialCard.ElevationProperty, 4d));
                uncheckedState.Setters.Add(CreateSetter("mCard", Layout.IsClippedToBoundsProperty, true));
                uncheckedState.Setters.Add(CreateSetter("mCard", VisualElement.BackgroundColorProperty, Color.FromHex("#fffefc")));
                uncheckedState.Setters.Add(CreateSetter("cFrame", Frame.BorderColorProperty, uncheckedFrameBorderColor));
                uncheckedState.Setters.Add(CreateSetter("Check", VisualElement.IsVisibleProperty, false));
                uncheckedState.Setters.Add(CreateSetter("CheckBorder", VisualElement.IsVisibleProperty, true));

                // These setters act only when the card is moved into a state with one of these
                // exact names, so renaming the group or its states stops the styling.
                var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
                checkedStates.States.Add(checkedState);
                checkedStates.States.Add(uncheckedState);

                var stateGroups = new VisualStateGroupList();
                stateGroups.Add(checkedStates);
                card.SetValue(VisualStateManager.VisualStateGroupsProperty, stateGroups);

                cardFrame.HasShadow = false;
                cardFrame.SetValue(CustomFrame.ShadowColorProperty, Color.White);
                cardFrame.IsClippedToBounds = true;
                cardFrame.Padding = new Thickness(0);
                cardFrame.Margin = new Thickness(0);
                cardFrame.CornerRadius = 8f;
                cardFrame.SetValue(CustomFrame.BorderThicknessProperty, 4);
                cardFrame.VerticalOptions = LayoutOptions.FillAndExpand;
                cardFrame.HorizontalOptions = LayoutOptions.FillAndExpand;

                layoutGrid.HorizontalOptions = LayoutOptions.FillAndExpand;
                // The first column is 35 wide, which fits the 25-wide radio grid plus its 5 left
                // and 5 right margins (5+25+5=35). The second column is sized Auto to the
                // presented content.
                layoutGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(35) },
                    new ColumnDefinition { Width = GridLength.Auto }
                };
                layoutGrid.Padding = new Thickness(5);

                Grid.SetColumn(radioGrid, 0);
                radioGrid.Margin = new Thickness(5, 8, 5, 5);
                radioGrid.HeightRequest = 25;
                radioGrid.HorizontalOptions = LayoutOptions.Start;
                radioGrid.VerticalOptions = LayoutOptions.Start;
                radioGrid.WidthRequest = 25;

                // Both images sit in the same cell of radioGrid and overlap. IsVisible defaults to
                // true, so both show until a state hides one of them.
                checkBorder.BackgroundColor = Color.Transparent;
                checkBorder.Source = "ic_radio_button_unchecked";
                checkBorder.HeightRequest = 25;
                checkBorder.HorizontalOptions = LayoutOptions.Center;
                checkBorder.VerticalOptions = LayoutOptions.Center;
                checkBorder.WidthRequest = 25;
                radioGrid.Children.Add(checkBorder);

                check.BackgroundColor = Color.Transparent;
                check.Source = "ic_radio_button_checked";
                check.HeightRequest = 25;
                check.HorizontalOptions = LayoutOptions.Center;
                check.VerticalOptions = LayoutOptions.Center;
                check.WidthRequest = 25;
                radioGrid.Children.Add(check);

                layoutGrid.Children.Add(radioGrid);

                Grid.SetColumn(presenter, 1);
                // The top margin of 10 and bottom margin of -10 shift the content down by 10 while
                // adding nothing to the vertical space it claims.
                presenter.Margin = new Thickness(0, 10, 0, -10);
                presenter.Padding = new Thickness(0);
                presenter.BackgroundColor = Color.Transparent;
                layoutGrid.Children.Add(presenter);

                // The nesting order is card, cardFrame, layoutGrid, and then radioGrid and
                // presenter side by side.
                cardFrame.Content = layoutGrid;
                card.Content = cardFrame;
                return card;
            }

            /// <summary>
            /// Registers the element under the name and also copies the name into StyleId, but only
            /// when StyleId is still null; an existing StyleId is kept.
            /// </summary>
            private static void RegisterName(INameScope nameScope, string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }

            /// <summary>
            /// Only the target's name is stored here. The element is looked up when the state is
            /// applied, not when the setter is created.
            /// </summary>
            private static Setter CreateSetter(string targetName, BindableProperty property, object value)
            {
                return new Setter { TargetName = targetName, Property = property, Value = value };
            }

            /// <summary>
            /// Walks the VisualElement entries of parentValues in their enumeration order and
            /// returns the first resource dictionary hit. Application resources are used only when
            /// none of them has the key. The value is cast straight to Color, so a non-Color
            /// resource under the key throws InvalidCastException.
            /// </summary>
            private Color GetResourceColor(string key)
            {
                foreach (var parent in parentValues.OfType<VisualElement>())
                {
                    if (parent.Resources != null && parent.Resources.TryGetValue(key, out var value))
                        return (Color)value;
                }
                return (Color)Application.Current.Resources[key];
            }
        }
    }
}
