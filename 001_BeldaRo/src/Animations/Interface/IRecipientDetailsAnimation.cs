// Stand-in for the missing slide animation contract of the recipient details page.
using System.Threading.Tasks;
using BeldaRo.Enums;
using Xamarin.Forms;

namespace BeldaRo.Animations.Interface
{
    public interface IRecipientDetailsAnimation
    {
        Task SlideShow(View item, SlideShowDirection direction);
    }
}
