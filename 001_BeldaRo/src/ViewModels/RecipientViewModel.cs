/*
 * Plain data item for one recipient row: id, display name and image.
 */
namespace BeldaRo.ViewModels
{
    public class RecipientViewModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public string ImageUrl { get; set; }
    }
}
