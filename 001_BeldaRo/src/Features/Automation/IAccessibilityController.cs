/*
 * Exposes an accessibility name and help text, with a setup step that takes an update callback and
 * a dispose step.
 */
using System;

namespace BeldaRo.Features.Automation
{
    public interface IAccessibilityController
    {
        string AccessibilityName { get; }
        string AccessibilityHelpText { get; }
        void SetupDependencies(Action updateCallback);
        void DisposeDependencies();
    }
}
