// Stand-in for the missing content view that groups the header for screen readers.
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class AccessibilityContentView : ContentView
    {
    }
}
