/*
 * Adds no members, so it behaves exactly like a ContentView.
 */
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class AccessibilityContentView : ContentView
    {
    }
}
