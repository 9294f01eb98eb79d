using Xamarin.Forms;

namespace BeldaRo.Controls
{
    /// <summary>
    /// Picker without a border; the platform side removes the line.
    /// </summary>
    public class CustomBorderlessPicker : Picker
    {
    }
}
