/*
 * Awaitable contract for sliding a view in a given direction.
 */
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
