/*
 * Adds no members, so it behaves exactly like a ViewCell.
 */
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class BindableViewCell : ViewCell
    {
    }
}
