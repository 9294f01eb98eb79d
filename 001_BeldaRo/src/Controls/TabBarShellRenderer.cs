/*
 * A Shell subclass whose only member is an empty constructor.
 */
using Xamarin.Forms;

namespace BeldaRo.Controls
{
    public class TabBarShellRenderer : Shell
    {
        public TabBarShellRenderer()
        {
        }
    }
}
