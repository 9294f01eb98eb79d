// Stand-in for Global.InputForms' Switch: a Forms Switch with a Color and a pan event.
using System;
using Xamarin.Forms;

namespace Global.InputForms
{
    /// <summary>
    /// A switch; IsToggled and Toggled come from Xamarin.Forms.Switch.
    /// </summary>
    public class Switch : Xamarin.Forms.Switch
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(Switch), Color.Default);

        /// <summary>
        /// Raised while the thumb is dragged; a text screen has no drag, so it is never raised.
        /// </summary>
        public event EventHandler<SwitchPanUpdatedEventArgs> SwitchPanUpdate;

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }

    public class SwitchPanUpdatedEventArgs : EventArgs
    {
    }
}
