/*
 * Exposes attached properties that let XAML set accessibility options on any view, and copies each
 * new value onto a single AccessibilityEffect kept in that view's Effects. Every property has a
 * getter and setter pair plus a change handler; each handler checks that the target is a View and
 * passes just its own value to AttachEffect. AttachEffect reuses the effect already on the view or
 * creates one, overwrites only the fields given a non-default value, then removes and re-adds the
 * effect so the platform side is attached again with the merged settings. Values therefore
 * accumulate across properties set in any order.
 */
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace BeldaRo.Effects
{
    public static class AccessibilityEffectHelper
    {
        /// <summary>
        /// Each property is OneWay with a propertyChanged callback, which Xamarin.Forms runs only
        /// when the stored value changes, so a property left at its default never creates the
        /// effect.
        /// </summary>
        public static readonly BindableProperty AccessibilityTypeProperty =
            BindableProperty.CreateAttached("AccessibilityType", typeof(AccessibilityType), typeof(AccessibilityEffectHelper),
                default(AccessibilityType), BindingMode.OneWay, null, OnAccessibilityTypeChanged);

        public static readonly BindableProperty AccessibilityLongPressActionCommandProperty =
            BindableProperty.CreateAttached("AccessibilityLongPressActionCommand", typeof(ICommand), typeof(AccessibilityEffectHelper),
                default(ICommand), BindingMode.OneWay, null, OnAccessibilityLongPressActionCommandChanged);

        public static readonly BindableProperty AccessibilityLongPressActionCommandParameterProperty =
            BindableProperty.CreateAttached("AccessibilityLongPressActionCommandParameter", typeof(object), typeof(AccessibilityEffectHelper),
                default(object), BindingMode.OneWay, null, OnAccessibilityLongPressActionCommandParameterChanged);

        public static readonly BindableProperty AccessibilityRegularActionCommandProperty =
            BindableProperty.CreateAttached("AccessibilityRegularActionCommand", typeof(ICommand), typeof(AccessibilityEffectHelper),
                default(ICommand), BindingMode.OneWay, null, OnAcessibilityActionCommandChanged);

        public static readonly BindableProperty AccessibilityRegularActionCommandParameterProperty =
            BindableProperty.CreateAttached("AccessibilityRegularActionCommandParameter", typeof(object), typeof(AccessibilityEffectHelper),
                default(object), BindingMode.OneWay, null, OnAccessibilityActionCommandParameterChanged);

        public static readonly BindableProperty SkipToProperty =
            BindableProperty.CreateAttached("SkipTo", typeof(VisualElement), typeof(AccessibilityEffectHelper),
                default(VisualElement), BindingMode.OneWay, null, OnSkipToChanged);

        public static readonly BindableProperty SkipToWhenProperty =
            BindableProperty.CreateAttached("SkipToWhen", typeof(SkipToWhenOptions), typeof(AccessibilityEffectHelper),
                default(SkipToWhenOptions), BindingMode.OneWay, null, OnSkipToWhenChanged);

        /// <summary>
        /// The two name properties default to an empty string, which AttachEffect treats the same
        /// as null: neither replaces a name already on the effect.
        /// </summary>
        public static readonly BindableProperty AccessibilityRegularActionNameProperty =
            BindableProperty.CreateAttached("AccessibilityRegularActionName", typeof(string), typeof(AccessibilityEffectHelper),
                string.Empty, BindingMode.OneWay, null, OnAccessibilityRegularActionNameChanged);

        public static readonly BindableProperty AccessibilityLongPressActionNameProperty =
            BindableProperty.CreateAttached("AccessibilityLongPressActionName", typeof(string), typeof(AccessibilityEffectHelper),
                string.Empty, BindingMode.OneWay, null, OnAccessibilityLongPressActionNameChanged);


        /// <summary>
        /// Static Get and Set pairs are what XAML needs to read and write attached properties; the
        /// getters cast the stored object back to the property's type.
        /// </summary>
        public static AccessibilityType GetAccessibilityType(BindableObject view)
        {
            return (AccessibilityType)view.GetValue(AccessibilityTypeProperty);
        }

        public static void SetAccessibilityType(BindableObject view, AccessibilityType value)
        {
            view.SetValue(AccessibilityTypeProperty, value);
        }

        public static object GetAccessibilityLongPressActionCommandParameter(BindableObject view)
        {
            return view.GetValue(AccessibilityLongPressActionCommandParameterProperty);
        }

        public static void SetAccessibilityLongPressActionCommandParameter(BindableObject view, object value)
        {
            view.SetValue(AccessibilityLongPressActionCommandParameterProperty, value);
        }

        public static object GetAccessibilityRegularActionCommandParameter(BindableObject view)
        {
            return view.GetValue(AccessibilityRegularActionCommandParameterProperty);
        }

        public static void SetAccessibilityRegularActionCommandParameter(BindableObject view, object value)
        {
            view.SetValue(AccessibilityRegularActionCommandParameterProperty, value);
        }

        public static VisualElement GetSkipTo(BindableObject view)
        {
            return (VisualElement)view.GetValue(SkipToProperty);
        }

        public static void SetSkipTo(BindableObject view, VisualElement value)
        {
            view.SetValue(SkipToProperty, value);
        }

        public static SkipToWhenOptions GetSkipToWhen(BindableObject view)
        {
            return (SkipToWhenOptions)view.GetValue(SkipToWhenProperty);
        }

        public static void SetSkipToWhen(BindableObject view, SkipToWhenOptions value)
        {
            view.SetValue(SkipToWhenProperty, value);
        }

        public static string GetAccessibilityRegularActionName(BindableObject view)
        {
            return (string)view.GetValue(AccessibilityRegularActionNameProperty);
        }

        public static void SetAccessibilityRegularActionName(BindableObject view, string value)
        {
            view.SetValue(AccessibilityRegularActionNameProperty, value);
        }
        public static string GetAccessibilityLongPressActionName(BindableObject view)
        {
            return (string)view.GetValue(AccessibilityLongPressActionNameProperty);
        }

        public static void SetAccessibilityLongPressActionName(BindableObject view, string value)
        {
            view.SetValue(AccessibilityLongPressActionNameProperty, value);
        }

        /// <summary>
        /// Handlers run for any BindableObject but act only on a View; on anything else the value
        /// is stored and no effect is attached.
        /// </summary>
        private static void OnAccessibilityTypeChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var intValue = (AccessibilityType)newValue;

            AttachEffect(view, accessibilityType: intValue);
        }

        private static void OnAccessibilityLongPressActionCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            // The cast to ICommand also succeeds for null, so clearing the command reaches
            // AttachEffect as null and is ignored there.
            var intValue = (ICommand)newValue;

            AttachEffect(view, accessibilityLongPressActionCommand: intValue);
        }

        private static void OnAccessibilityLongPressActionCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            // Parameters are passed on as object without a cast.
            AttachEffect(view, accessibilityLongPressActionCommandParameter: newValue);
        }

        private static void OnAcessibilityActionCommandChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var intValue = (ICommand)newValue;

            AttachEffect(view, accessibilityRegularActionCommand: intValue);
        }

        private static void OnAccessibilityActionCommandParameterChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            AttachEffect(view, accessibilityRegularActionCommandParameter: newValue);
        }

        private static void OnSkipToChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var intValue = (VisualElement)newValue;

            AttachEffect(view, skipTo: intValue);
        }

        private static void OnSkipToWhenChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var intValue = (SkipToWhenOptions)newValue;

            AttachEffect(view, skipToWhen: intValue);
        }

        private static void OnAccessibilityRegularActionNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var intValue = (string)newValue;

            AttachEffect(view, accessibilityRegularActionName: intValue);
        }

        private static void OnAccessibilityLongPressActionNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as View;
            if (view == null)
                return;

            var intValue = (string)newValue;

            AttachEffect(view, accessibilityLongPressActionName: intValue);
        }
        /// <summary>
        /// Every argument defaults to the value meaning not given: None, null, Never or an empty
        /// name. Each handler fills in one argument, so one call changes at most one field.
        /// </summary>
        private static void AttachEffect(View view,
            AccessibilityType accessibilityType = AccessibilityType.None,
            ICommand accessibilityLongPressActionCommand = null,
            object accessibilityLongPressActionCommandParameter = null,
            ICommand accessibilityRegularActionCommand = null,
            object accessibilityRegularActionCommandParameter = null,
            VisualElement skipTo = null,
            SkipToWhenOptions skipToWhen = SkipToWhenOptions.Never,
            string accessibilityRegularActionName = null,
            string accessibilityLongPressActionName = null)
        {
            // Looks for an AccessibilityEffect already on the view so that repeated property
            // changes update one instance instead of stacking new ones.
            var alreadyAttached = view.Effects.FirstOrDefault(e => e is AccessibilityEffect) as AccessibilityEffect;
            var effect = alreadyAttached ?? new AccessibilityEffect();

            // Each field keeps its old value unless its argument differs from the not-given value.
            // Example: setting AccessibilityType and then SkipToWhen calls this twice; the second
            // call keeps the type from the first and fills only SkipToWhen. Resetting a property
            // to None, null, Never or empty therefore leaves the earlier value on the effect.
            effect.AccessibilityType = accessibilityType != AccessibilityType.None ? accessibilityType : effect.AccessibilityType;
            effect.AccessibilityLongPressActionCommandParameter = accessibilityLongPressActionCommandParameter != null ? accessibilityLongPressActionCommandParameter : effect.AccessibilityLongPressActionCommandParameter;
            effect.AccessibilityRegularActionCommandParameter = accessibilityRegularActionCommandParameter != null ? accessibilityRegularActionCommandParameter : effect.AccessibilityRegularActionCommandParameter;
            // The ICommand is stored through an as Command cast, so an ICommand that is not a
            // Command ends up as null on the effect and replaces any earlier command.
            effect.AccessibilityLongPressActionCommand = accessibilityLongPressActionCommand != null ? accessibilityLongPressActionCommand as Command : effect.AccessibilityLongPressActionCommand;
            effect.AccessibilityRegularActionCommand = accessibilityRegularActionCommand != null ? accessibilityRegularActionCommand as Command : effect.AccessibilityRegularActionCommand;
            effect.SkipTo = skipTo != null ? skipTo : effect.SkipTo as VisualElement;
            effect.SkipToWhen = skipToWhen != SkipToWhenOptions.Never ? skipToWhen : effect.SkipToWhen;
            effect.AccessibilityRegularActionName = !string.IsNullOrEmpty(accessibilityRegularActionName) ? accessibilityRegularActionName : effect.AccessibilityRegularActionName;
            effect.AccessibilityLongPressActionName = !string.IsNullOrEmpty(accessibilityLongPressActionName) ? accessibilityLongPressActionName : effect.AccessibilityLongPressActionName;

            // Removing and then adding makes Xamarin.Forms detach and reattach the platform
            // effect, so its attach logic runs again with the merged values; for a newly created
            // effect the Remove finds nothing and the Add attaches it once.
            view.Effects.Remove(effect);
            view.Effects.Add(effect);
        }
    }
}
