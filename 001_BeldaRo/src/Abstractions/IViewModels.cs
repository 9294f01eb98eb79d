/*
 * Contract for view models: a settable header padding and an appearing hook that takes a safe-area
 * flag.
 */
using Plugin.InputKit.Shared.Controls;
using Xamarin.Forms;

namespace BeldaRo.Abstractions
{
    public interface IViewModels
    {
        Thickness PaddingHeader { get; set; }

        void OnAppearing(bool UsingSafeArea);
    }
}
