/*
 * Maps one key column to every row that carries it, keeping a list of entities per key value.
 * RegisterCache reads the key through the property or field found in the constructor and appends
 * the entity to that key's list. Find serves the list from memory when it is cached. Otherwise it
 * loads the table through CacheAll or queries just that key, according to the cache policy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Quaritro.Model
{
    public class SQLiteManyEntityTableRepository<ID, ENTITY> : SQLiteTableRepositoryBase<ENTITY> where ENTITY : class, new()
    {

		private string _searchKeyName;
        private Dictionary<ID, List<ENTITY>> _cache = new Dictionary<ID, List<ENTITY>>();
		private PropertyInfo _idPropertyInfo;
		private FieldInfo _idFieldInfo;

        public SQLiteManyEntityTableRepository(SQLiteQueryExecutor queryExecutor, string tableName, string searchKeyName, SQLiteRepositoryCacheType cacheType)
            : base(queryExecutor, tableName, cacheType)
        {
            _searchKeyName = searchKeyName;
			Type type = typeof (ENTITY);
			_idPropertyInfo = type.GetProperty(searchKeyName);
			if(_idPropertyInfo == null)
			{
				_idFieldInfo = type.GetField(searchKeyName);
            }
            if (_idPropertyInfo == null && _idFieldInfo == null)
            {
                UnityEngine.Debug.LogError("Entity has no property or field : " + searchKeyName);
            }
        }

        protected string searchKeyName { get { return _searchKeyName; } }

        protected Dictionary<ID, List<ENTITY>> cache { get { return _cache; } }

        /// <summary>キーに複数紐づく場合</summary>
        public ENTITY[] Find(ID id)
        {

            List<ENTITY> list = null;

            if (cacheType != SQLiteRepositoryCacheType.NoCache)
            {
                _cache.TryGetValue(id, out list);
                if (list != null)
                {
                    // ToArray returns a new array, so callers cannot change the cached list
                    // through the result.
                    return list.ToArray();
                }
            }

            if (cacheType == SQLiteRepositoryCacheType.CacheAllFirst)
            {
                CacheAll();
                _cache.TryGetValue(id, out list);
                // Unlike FindOne, a key with no rows gives an empty array instead of null, and it
                // is only logged, not reported.
                if (list == null)
                {
                    UnityEngine.Debug.LogError("No data found. ID :" + id);
                    return new ENTITY[0];
                }
                return list.ToArray();
            }
            else
            {
                string query = string.Format("SELECT * FROM `{0}` WHERE `{1}` = ?", tableName, searchKeyName);

                ENTITY[] entities = queryExecutor.ExecuteQuery<ENTITY>(query, new List<object> { id });

                if (entities == null || entities.Length == 0)
                {
                    UnityEngine.Debug.LogError("No data found. Query : " + query);
                    return new ENTITY[0];
                }

                // Only CacheOnDemand keeps the result here, copied into a new list. An empty
                // result is not stored, so a key without rows is queried on every call.
                if (cacheType != SQLiteRepositoryCacheType.NoCache)
                {
                    _cache[id] = new List<ENTITY>(entities);
                }

                return entities;
            }
        }

        protected override void RegisterCache(ENTITY entity)
        {
			if(_idPropertyInfo != null)
			{
				ID id = (ID)_idPropertyInfo.GetValue(entity, null);
				ExecRegisterCache(id, entity);
			}
            else if(_idFieldInfo != null)
            {
                ID id = (ID)_idFieldInfo.GetValue(entity);
                ExecRegisterCache(id, entity);
            }
        }

		/// <summary>
		/// The list keeps rows in the order they were registered, and Find returns them in that
		/// order.
		/// </summary>
		void ExecRegisterCache(ID id, ENTITY entity)
		{
            List<ENTITY> list = null;
            _cache.TryGetValue(id, out list);
			if (list == null)
			{
				list = new List<ENTITY>();
				_cache[id] = list;
			}
			list.Add(entity);
		}

        protected override void ExecClearCache()
        {
            _cache.Clear();
        }
    }
}
