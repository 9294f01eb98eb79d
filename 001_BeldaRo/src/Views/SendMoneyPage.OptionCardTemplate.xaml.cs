/*
 * Builds the reusable card template for send-money options: a frame holding a two-row grid, with a
 * radio indicator on top and the templated content below. The frame's binding context is set to
 * the templated control, so bindings inside the card resolve against that control. The two
 * indicator images are registered by name in the frame's own name scope. This lets the "Checked"
 * and "Unchecked" visual states show one image and hide the other while also changing the border
 * and shadow. CreateRadioImage gives both images the same size and centring, so they sit on top of
 * each other in one cell.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using BeldaRo.CustomForms;

namespace BeldaRo.Views
{
    public partial class SendMoneyPage : ContentPage, Interface.IBackPage
    {
        /// <summary>
        /// Card with a radio indicator whose look follows the checked state of its templated parent
        /// </summary>
        private static ControlTemplate CreateOptionCardTemplate()
        {
            // The factory lambda runs for each templated control, so every card gets its own
            // images, name scope and visual states instead of sharing elements.
            return new ControlTemplate(() =>
            {
                var checkBorder = CreateRadioImage("ic_radio_button_unchecked");
                var check = CreateRadioImage("ic_radio_button_checked");

                // Both images share this grid's single cell, so the visual-state setters decide
                // which one is seen; until a state is applied, both stay visible.
                var indicatorGrid = new Grid
                {
                    Padding = new Thickness(0, 8, 0, 0),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 25
                };
                Grid.SetRow(indicatorGrid, 0);
                indicatorGrid.Children.Add(checkBorder);
                indicatorGrid.Children.Add(check);

                // The negative top margin pulls the templated content up toward the indicator row.
                var presenter = new ContentPresenter
                {
                    Margin = new Thickness(0, -5, 0, 8),
                    VerticalOptions = LayoutOptions.StartAndExpand,
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetRow(presenter, 1);

                var layout = new Grid
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(27) },
                        new RowDefinition { Height = GridLength.Auto }
                    },
                    Padding = new Thickness(5, 0)
                };
                layout.Children.Add(indicatorGrid);
                layout.Children.Add(presenter);

                var frame = new CustomFrame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 8f,
                    HasShadow = true,
                    ShadowColor = Device.RuntimePlatform == Device.Android ? Color.FromHex("#05973E") : Color.FromHex("#000000"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    WidthRequest = 110,
                    Content = layout
                };
                // The starting thickness of 4 matches the Checked state; Unchecked lowers it to 1.
                frame.SetValue(CustomFrame.BorderThicknessProperty, 4);
                // Path "." with a TemplatedParent source binds to the templated control itself
                // rather than to one of its properties.
                frame.SetBinding(BindableObject.BindingContextProperty, new Binding { Path = ".", Source = RelativeBindingSource.TemplatedParent });
                // Dynamic resources are looked up by key and follow changes to those app resources
                // at runtime.
                frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LightRadioButtonColor");
                frame.SetDynamicResource(Frame.BorderColorProperty, "CharcoalGray60");

                // Setters with a TargetName look their target up by name, so without this scope
                // and the registrations below the visibility setters would find nothing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(frame, nameScope);
                ((INameScope)nameScope).RegisterName("CheckBorder", checkBorder);
                checkBorder.StyleId = "CheckBorder";
                ((INameScope)nameScope).RegisterName("Check", check);
                check.StyleId = "Check";

                // The Checked and Unchecked states swap the images' visibility in opposite
                // directions, so exactly one indicator shows once either state is applied.
                var checkedState = new VisualState { Name = "Checked" };
                checkedState.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#57B04C") });
                checkedState.Setters.Add(new Setter { Property = CustomFrame.BorderThicknessProperty, Value = 4 });
                checkedState.Setters.Add(new Setter { Property = CustomFrame.ShadowColorProperty, Value = Color.FromHex("#05973E") });
                checkedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.IsVisibleProperty, Value = true });
                checkedState.Setters.Add(new Setter { TargetName = "CheckBorder", Property = VisualElement.IsVisibleProperty, Value = false });

                var uncheckedState = new VisualState { Name = "Unchecked" };
                uncheckedState.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.FromHex("#4D7E8288") });
                uncheckedState.Setters.Add(new Setter { Property = CustomFrame.BorderThicknessProperty, Value = 1 });
                uncheckedState.Setters.Add(new Setter { Property = CustomFrame.ShadowColorProperty, Value = Color.FromHex("#000000") });
                uncheckedState.Setters.Add(new Setter { TargetName = "Check", Property = VisualElement.IsVisibleProperty, Value = false });
                uncheckedState.Setters.Add(new Setter { TargetName = "CheckBorder", Property = VisualElement.IsVisibleProperty, Value = true });

                // The card's look changes only when the frame is moved to one of these state
                // names.
                var checkedStates = new VisualStateGroup { Name = "CheckedStates" };
                checkedStates.States.Add(checkedState);
                checkedStates.States.Add(uncheckedState);
                VisualStateManager.SetVisualStateGroups(frame, new VisualStateGroupList { checkedStates });

                return frame;
            });
        }

        /// <summary>
        /// The caller passes the image source by name; the fixed 25×25 size matches the indicator
        /// grid's width request.
        /// </summary>
        private static Image CreateRadioImage(string source)
        {
            return new Image
            {
                BackgroundColor = Color.Transparent,
                Source = source,
                HeightRequest = 25,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 25
            };
        }
    }
}
