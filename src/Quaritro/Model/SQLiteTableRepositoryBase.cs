/*
 * Provides a base for repositories that read one SQLite table into entities of type ENTITY and
 * hand each row to a cache that subclasses hold. The subclass chooses the cache storage through
 * RegisterCache and ExecClearCache. This base class only runs queries and tracks whether the whole
 * table has already been loaded. CacheAll fills the cache once and ClearCache empties it and
 * re-arms CacheAll. When the repository is built with NoCache, both methods only log a warning.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Quaritro.Model
{
    public abstract class SQLiteTableRepositoryBase<ENTITY> where ENTITY : class, new()
    {
        private SQLiteQueryExecutor _queryExecutor = null;
        private string _tableName = null;
        private SQLiteRepositoryCacheType _cacheType;
        private bool _cacheAllFlag = false;

        public SQLiteTableRepositoryBase(SQLiteQueryExecutor queryExecutor, string tableName, SQLiteRepositoryCacheType cacheType)
        {
            _queryExecutor = queryExecutor;
            _tableName = tableName;
            _cacheType = cacheType;
        }

        protected SQLiteQueryExecutor queryExecutor
        {
            get { return _queryExecutor; }
        }

        protected string tableName
        {
            get { return _tableName; }
        }

        protected SQLiteRepositoryCacheType cacheType
        {
            get { return _cacheType; }
        }

        public void CacheAll()
        {
            if (_cacheType == SQLiteRepositoryCacheType.NoCache)
            {
                Debug.LogWarning("This repository use no cache.");
                return;
            }

            // The flag is set only when the full-table query returned at least one row, so an
            // empty table is queried again on every call.
            if (_cacheAllFlag) return;

            // The table name is wrapped in backticks so that names with spaces or reserved words
            // still parse as one identifier.
            string query = string.Format("SELECT * FROM `{0}`", tableName);
            bool isCacheAll = ExecuteQueryAndCache(query, null);
            _cacheAllFlag = isCacheAll;
        }

        public void ClearCache()
        {
            if (_cacheType == SQLiteRepositoryCacheType.NoCache)
            {
                Debug.LogWarning("This repository use no cache.");
                return;
            }

            // Resetting the flag after the subclass clears its storage makes the next CacheAll
            // reload the table instead of returning early.
            ExecClearCache();
            _cacheAllFlag = false;
        }

        /// <summary>
        /// Returns false and logs an error when the executor gives null or zero rows, so callers
        /// can treat an empty result as not cached. Otherwise each entity is passed to
        /// RegisterCache in the order returned.
        /// </summary>
        protected bool ExecuteQueryAndCache(string query, IList<object> bindParams)
        {
            ENTITY[] entities = _queryExecutor.ExecuteQuery<ENTITY>(query, bindParams);

            if (entities == null || entities.Length == 0)
            {
                Debug.LogError("No data found. Query : " + query);
                return false;
            }

            foreach (ENTITY entity in entities)
            {
                RegisterCache(entity);
            }

            return true;
        }

        protected abstract void RegisterCache(ENTITY entity);

        protected abstract void ExecClearCache();
    }
}
