// Stand-in for the missing item model of the template's data store.
namespace BeldaRo.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
