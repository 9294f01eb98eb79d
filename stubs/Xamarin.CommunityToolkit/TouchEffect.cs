// Stand-in for Xamarin.CommunityToolkit's TouchEffect: a tap on the view runs its attached Command.
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    /// <summary>
    /// Attached Command run when the view is tapped.
    /// </summary>
    public static class TouchEffect
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null, propertyChanged: OnCommandChanged);

        /// <summary>
        /// The tap recognizer this effect added to the view.
        /// </summary>
        static readonly BindableProperty TapProperty =
            BindableProperty.CreateAttached("Tap", typeof(TapGestureRecognizer), typeof(TouchEffect), null);

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        static void OnCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is View view)
            {
                var tap = (TapGestureRecognizer)view.GetValue(TapProperty);
                if (tap == null)
                {
                    tap = new TapGestureRecognizer();
                    view.SetValue(TapProperty, tap);
                    view.GestureRecognizers.Add(tap);
                }

                tap.Command = (ICommand)newValue;
            }
        }
    }
}
