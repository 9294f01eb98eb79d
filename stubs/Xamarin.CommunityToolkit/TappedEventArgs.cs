// Stand-in for Xamarin.CommunityToolkit's TappedEventArgs (used only as a handler parameter type).
using System;

namespace Xamarin.CommunityToolkit.UI.Views
{
    public class TappedEventArgs : EventArgs
    {
    }
}
