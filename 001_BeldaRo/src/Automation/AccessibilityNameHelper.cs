/*
 * Attached bindable properties let a view carry an accessibility name, help text, automation id
 * and an optional IAccessibilityController. Every change to any of them goes through UpdateValues,
 * which merges the values and pushes them to AutomationHelper.SetAutomationValues. When a
 * controller is present, its values take priority over the plain name and help text. The
 * controller is also handed a callback, so it can start the same refresh when its own values
 * change. When the controller is replaced, the old one is asked to DisposeDependencies before the
 * new one is wired up.
 */
using BeldaRo.Features.Automation;
using BeldaRo.Helpers;
using Xamarin.Forms;

namespace BeldaRo.Automation
{
    public class AccessibilityNameHelper
    {
        /// <summary>
        /// The last CreateAttached argument is the property-changed callback, so setting this or
        /// the next two properties re-runs UpdateValues for that view. The default is null.
        /// </summary>
        public static readonly BindableProperty AccessibilityNameProperty = BindableProperty.CreateAttached(
              "AccessibilityName",
              typeof(string),
              typeof(AccessibilityNameHelper),
              null,
              BindingMode.OneWay,
              null,
              OnAccessibilityValuesChanged);

        public static readonly BindableProperty AccessibilityHelpTextProperty = BindableProperty.CreateAttached(
            "AccessibilityHelpText",
            typeof(string),
            typeof(AccessibilityNameHelper),
            null,
            BindingMode.OneWay,
            null,
            OnAccessibilityValuesChanged);

        public static readonly BindableProperty AutomationIdProperty = BindableProperty.CreateAttached(
              "AutomationId",
              typeof(string),
              typeof(AccessibilityNameHelper),
              null,
              BindingMode.OneWay,
              null,
              OnAccessibilityValuesChanged);

        /// <summary>
        /// This property has its own changed callback, because swapping controllers must also
        /// rewire dependencies, not only re-read values.
        /// </summary>
        public static readonly BindableProperty AccessibilityControllerProperty = BindableProperty.CreateAttached(
             "AccessibilityController",
             typeof(IAccessibilityController),
             typeof(AccessibilityNameHelper),
             null,
             BindingMode.OneWay,
             null,
             OnAccessibilityControllerChanged);

        public static string GetAccessibilityName(BindableObject view)
        {
            return (string)view.GetValue(AccessibilityNameProperty);
        }

        public static void SetAccessibilityName(BindableObject view, string value)
        {
            view.SetValue(AccessibilityNameProperty, value);
        }

        public static string GetAutomationId(BindableObject view)
        {
            return (string)view.GetValue(AutomationIdProperty);
        }

        public static void SetAutomationId(BindableObject view, string value)
        {
            view.SetValue(AutomationIdProperty, value);
        }

        public static string GetAccessibilityHelpText(BindableObject view)
        {
            return (string)view.GetValue(AccessibilityHelpTextProperty);
        }

        public static void SetAccessibilityHelpText(BindableObject view, string value)
        {
            view.SetValue(AccessibilityHelpTextProperty, value);
        }

        public static IAccessibilityController GetAccessibilityController(BindableObject view)
        {
            return (IAccessibilityController)view.GetValue(AccessibilityControllerProperty);
        }

        public static void SetAccessibilityController(BindableObject view, IAccessibilityController value)
        {
            view.SetValue(AccessibilityControllerProperty, value);
        }

        private static void OnAccessibilityValuesChanged(BindableObject bindable, object oldValue, object newValue)
        {
            UpdateValues(bindable);
        }

        /// <summary>
        /// The order matters. The old controller releases its dependencies first. The new one then
        /// gets a callback bound to this bindable. Finally the values refresh once, so the view
        /// reflects the new controller at once rather than waiting for it to fire. Setting null
        /// only disposes the old controller, and the view falls back to the attached name and help
        /// text.
        /// </summary>
        private static void OnAccessibilityControllerChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var oldAccessibilityController = oldValue as IAccessibilityController;
            oldAccessibilityController?.DisposeDependencies();

            var accessibilityController = newValue as IAccessibilityController;
            accessibilityController?.SetupDependencies(() => UpdateValues(bindable));

            UpdateValues(bindable);
        }

        private static void UpdateValues(BindableObject bindable)
        {
            var accessibilityController = GetAccessibilityController(bindable);

            string accessibilityId = GetAutomationId(bindable);
            // A controller value wins even when it is empty. Only a null from the controller, or
            // having no controller, falls back to the attached property. For example, a controller
            // name "" with an attached name "Save" gives "".
            string accessibilityName = accessibilityController?.AccessibilityName ?? GetAccessibilityName(bindable);
            string accessibilityHelpText = accessibilityController?.AccessibilityHelpText ?? GetAccessibilityHelpText(bindable);

            // The id passes through GetAutomationValue, which returns only the name, so changing
            // AutomationId alters nothing in the output but still triggers a refresh.
            AutomationHelper.SetAutomationValues(bindable, true, AccessibilityExtension.GetAutomationValue(accessibilityName, accessibilityId), accessibilityHelpText);
        }
    }
}
