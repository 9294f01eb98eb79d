/*
 * Generic asynchronous data-access contract over sqlite-net tables; the class, new() constraint on
 * T lets rows be materialised into fresh entity instances.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using SQLite;

namespace BeldaRo.Abstractions
{
    public interface IDatabaseHandler<T> where T : class, new()
    {
        Task<List<T>> Get();

        Task<T> Get(int id);

        /// <summary>
        /// Both expressions default to null, so a call with neither filters nothing and imposes no
        /// order; TValue is the type of the ordering key.
        /// </summary>
        Task<List<T>> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null );

        Task<T> Get(Expression<Func<T, bool>> predicate );
     
        AsyncTableQuery<T> AsQueryable();

        Task<int> Insert(T entity);

        Task<int> Update(T entity);

        Task<int> Delete(T entity);

    }
}
