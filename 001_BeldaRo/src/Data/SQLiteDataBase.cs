/*
 * Generic sqlite-net store that implements IDatabaseHandler for one entity type over a single
 * async connection opened in the constructor. Reads start from the table for T, with optional
 * filtering and ordering, and writes go straight to the connection one entity at a time.
 */
using BeldaRo.Abstractions;
using BeldaRo.Data.SQLite;
using SQLite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace BeldaRo.Data
{
	public class SQLiteDataBase<T> : IDatabaseHandler<T> where T : class, new()
	{
		#region Constructor
		public SQLiteDataBase(string dbPath)
		{
			database = new SQLiteAsyncConnection(dbPath, true);
			// Blocks until the TransactionFlow table exists; this is the only table created here,
			// whatever T is.
			database.CreateTableAsync<TransactionFlow>().Wait();
		}
		#endregion

		#region Methods

		public AsyncTableQuery<T> AsQueryable()
		{
			return database.Table<T>();
		}

		public async Task<List<T>> Get() => await database.Table<T>().ToListAsync();

		/// <summary>
		/// The filter is applied before the ordering; with both left null this returns the whole
		/// table with no ordering applied.
		/// </summary>
		public async Task<List<T>> Get<TValue>(Expression<Func<T, bool>> predicate = null, Expression<Func<T, TValue>> orderBy = null)
		{
			var queryable = database.Table<T>();
			if (predicate != null)
				queryable = queryable.Where(predicate);

			if (orderBy != null)
				queryable = queryable.OrderBy(orderBy);

			return await queryable.ToListAsync();
		}

		/// <summary>
		/// Looks up by primary key; FindAsync yields null rather than throwing when no row matches.
		/// </summary>
		public async Task<T> Get(int id) => await database.FindAsync<T>(id);

		public async Task<T> Get(Expression<Func<T, bool>> predicate) => await database.FindAsync<T>(predicate);

		public async Task<int> Insert(T entity) => await database.InsertAsync(entity);

		public async Task Insert(ObservableCollection<T> entity)
		{
			// Each item is awaited in turn with no transaction around the loop, so a failure stops
			// it and keeps the rows already inserted.
			foreach (var item in entity)
				await database.InsertAsync(item);
		}

		public async Task<int> Update(T entity) => await database.UpdateAsync(entity);

		public async Task<int> Delete(T entity) => await database.DeleteAsync(entity);

		#endregion

		#region Fields
		private readonly SQLiteAsyncConnection database;
		#endregion
	}
}
