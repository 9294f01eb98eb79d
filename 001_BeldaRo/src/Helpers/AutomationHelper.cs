using Xamarin.Forms;

namespace BeldaRo.Helpers
{
    public static class AutomationHelper
    {
        /// <param name="bindable">
        /// Represents the object for which the AutomationProperties 
        /// are being set
        /// </param>
        /// <param name="isInAccessibleTree">
        /// Use this with the corresponding StackLayout or Frame container 
        /// to ensure only one element in the UI accessibility tree
        /// </param>
        /// <param name="name">
        /// The text presented to users that names the element when it is 
        /// recognized by the assistive technology
        /// </param>
        /// <param name="helpText">
        /// Provides a meaningful description of what a given UI element does
        /// </param>
        public static void SetAutomationValues(this BindableObject bindable, bool isInAccessibleTree,
            string name = null, string helpText = null)
        {
            // Null or empty texts are skipped, which leaves any name or help text set earlier in
            // place rather than clearing it.
            if (!string.IsNullOrEmpty(name))
            {
                AutomationProperties.SetName(bindable, name);
            }
            if (!string.IsNullOrEmpty(helpText))
            {
                AutomationProperties.SetHelpText(bindable, helpText);
            }
            // Always applied, even when both texts are skipped, so this call can change the
            // accessibility-tree flag on its own.
            AutomationProperties.SetIsInAccessibleTree(bindable, isInAccessibleTree);
        }
    }
}
