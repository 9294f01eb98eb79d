// Stand-in for the missing view cell of the best-rates list.
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class BindableViewCell : ViewCell
    {
    }
}
