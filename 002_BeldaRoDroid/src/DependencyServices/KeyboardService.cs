/*
 * Raises shown and hidden events for the soft keyboard by watching global layout changes of the
 * Forms activity's window. The constructor hooks the layout listener. On each layout pass the
 * handler compares the input method manager's IsAcceptingText with the remembered wasShown flag,
 * so listeners hear only about changes and not about every redraw.
 */
using Android.Views.InputMethods;
using BeldaRo.Abstractions;
using System;
using Xamarin.Forms;

namespace BeldaRo.Droid.DependencyServices
{
    public class KeyboardService : IKeyboardService
    {

        InputMethodManager inputMethodManager;
        /// <summary>
        /// Holds the last observed keyboard state. It starts false, so the first layout pass with
        /// the keyboard up raises Shown.
        /// </summary>
        private bool wasShown;

        public KeyboardService()
        {
            GetInputMethodManager();
            SubscribeEvents();
        }

        public event EventHandler KeyboardIsShown;
        public event EventHandler KeyboardIsHidden;

        /// <summary>
        /// Shown fires once on the hidden-to-shown transition; Hidden fires once on the
        /// shown-to-hidden transition.
        /// </summary>
        public void OnGlobalLayout(object sender, EventArgs args)
        {
            // The manager is re-checked on every layout pass because its Java peer can be released
            // between passes.
            GetInputMethodManager();
            if (!wasShown && IsCurrentlyShown())
            {
                KeyboardIsShown?.Invoke(this, EventArgs.Empty);
                wasShown = true;
            }
            else if (wasShown && !IsCurrentlyShown())
            {
                KeyboardIsHidden?.Invoke(this, EventArgs.Empty);
                wasShown = false;
            }
        }

        private bool IsCurrentlyShown()
        {
            return inputMethodManager.IsAcceptingText;
        }

        void GetInputMethodManager()
        {
            // Refetches the manager when it was never set or its Java peer handle is zero.
            if (inputMethodManager == null || inputMethodManager.Handle == IntPtr.Zero)
            {
                inputMethodManager = (InputMethodManager)MainActivity.FormsContext.GetSystemService(Android.Content.Context.InputMethodService);
            }
        }

        void SubscribeEvents()
        {
            ((Android.App.Activity)Forms.Context).Window.DecorView.ViewTreeObserver.GlobalLayout += OnGlobalLayout;
        }
    }
}
