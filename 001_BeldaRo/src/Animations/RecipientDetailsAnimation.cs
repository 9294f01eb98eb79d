using System.Threading.Tasks;
using BeldaRo.Animations.Interface;
using BeldaRo.Enums;
using Xamarin.Forms;

namespace BeldaRo.Animations
{
    /// <summary>
    /// Slides a view out by its own width, to the right or left.
    /// </summary>
    public class RecipientDetailsAnimation : IRecipientDetailsAnimation
    {
        public Task SlideShow(View item, SlideShowDirection direction)
        {
            var distance = direction == SlideShowDirection.RIGHT ? item.Width : -item.Width;
            return item.TranslateTo(distance, item.TranslationY, 250, Easing.CubicIn);
        }
    }
}
