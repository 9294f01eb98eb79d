using BeldaRo.Enums;

namespace BeldaRo.Models
{
    /// <summary>
    /// One onboarding slide; ButtonType says which bottom buttons it shows.
    /// </summary>
    public class OnboardingCarouselItem
    {
        public OnboardingCarouselItem(string title, string details, string image)
        {
            Title = title;
            Details = details;
            ImageSource = image;
        }

        public string Title { get; set; }
        public string Details { get; set; }
        public string ImageSource { get; set; }
        public ButtonType ButtonType { get; set; }
    }
}
