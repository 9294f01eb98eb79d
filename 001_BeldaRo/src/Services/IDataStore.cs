/*
 * Generic async add, update, delete and lookup of T by string id, plus listing with an optional
 * forced refresh.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BeldaRo.Services
{
    public interface IDataStore<T>
    {
        Task<bool> AddItemAsync(T item);
        Task<bool> UpdateItemAsync(T item);
        Task<bool> DeleteItemAsync(string id);
        Task<T> GetItemAsync(string id);
        Task<IEnumerable<T>> GetItemsAsync(bool forceRefresh = false);
    }
}
