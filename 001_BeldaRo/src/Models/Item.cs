/*
 * A plain record of three strings; MockDataStore finds items by Id.
 */
namespace BeldaRo.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
