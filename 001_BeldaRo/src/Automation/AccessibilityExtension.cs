/*
 * XAML markup extension whose content property is AccessibilityText, so text written inside the
 * element becomes its value. Both ProvideValue forms return GetAutomationValue's result.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BeldaRo.Automation
{
    [ContentProperty("AccessibilityText")]
    public class AccessibilityExtension : IMarkupExtension<string>
    {
        public string AccessibilityText { get; set; }
        public string AutomationId { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider)
        {
            return GetAutomationValue(AccessibilityText, AutomationId);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Returns accessibilityText unchanged and ignores automationId, so a null text yields null
        /// even when an id is given.
        /// </summary>
        public static string GetAutomationValue(string accessibilityText, string automationId)
        {
            return accessibilityText;
        }
    }
}
