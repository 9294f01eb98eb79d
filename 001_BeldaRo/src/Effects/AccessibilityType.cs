/*
 * Classifies an element for accessibility handling; None is the zero value, so
 * default(AccessibilityType) is None.
 */
using System.Net.Http.Headers;
using BeldaRo.Features.Automation;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BeldaRo.Effects
{
    public enum AccessibilityType
    {
        None,
        StaticLabel,
        DynamicLabel,
        Entry,
        Button,
        Image
    }
}
