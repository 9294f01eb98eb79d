/*
 * Routing effect whose properties carry a view's accessibility settings: named regular and
 * long-press actions with their commands and parameters, and a skip-to target with its condition.
 * AccessibilityEffectHelper merges attached-property values into one instance per view.
 */
using System;
using Xamarin.Forms;

namespace BeldaRo.Effects
{
    /// <summary>
    /// Carries settings for the platform effect resolved by the "BeldaRo.AccessibilityEffect" id.
    /// </summary>
    public class AccessibilityEffect : RoutingEffect
    {
        public AccessibilityEffect() : base("BeldaRo.AccessibilityEffect")
        {
        }
        public AccessibilityType AccessibilityType { get; set; }
        public string AccessibilityRegularActionName { get; set; }
        public string AccessibilityLongPressActionName { get; set; }
        public Command AccessibilityRegularActionCommand { get; set; }
        public Object AccessibilityRegularActionCommandParameter { get; set; }
        public Command AccessibilityLongPressActionCommand { get; set; }
        public Object AccessibilityLongPressActionCommandParameter { get; set; }
        public VisualElement SkipTo { get; set; }
        public SkipToWhenOptions SkipToWhen { get; set; }
    }
}
