/*
 * Holds Item objects in a list that lives as long as the store, matching them by Id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BeldaRo.Models;

namespace BeldaRo.Services
{
    /// <summary>
    /// Keeps items in memory for the template's new-item page.
    /// </summary>
    public class MockDataStore : IDataStore<Item>
    {
        readonly List<Item> items = new List<Item>();

        public Task<bool> AddItemAsync(Item item)
        {
            items.Add(item);
            return Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(Item item)
        {
            // Update is a delete followed by an add, so the item moves to the end and every entry
            // with that Id is replaced by one. With no match nothing is added and false is
            // returned.
            var removed = await DeleteItemAsync(item.Id);
            if (removed)
            {
                items.Add(item);
            }
            return removed;
        }

        public Task<bool> DeleteItemAsync(string id)
        {
            return Task.FromResult(items.RemoveAll(i => i.Id == id) > 0);
        }

        public Task<Item> GetItemAsync(string id)
        {
            return Task.FromResult(items.FirstOrDefault(i => i.Id == id));
        }

        public Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            // Returns a copy, so later changes to the store do not alter a list already handed
            // out.
            return Task.FromResult<IEnumerable<Item>>(items.ToList());
        }
    }
}
