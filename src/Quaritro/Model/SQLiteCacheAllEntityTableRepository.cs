/*
 * Keeps every row of a table in one list, for tables read as a whole. The policy is fixed to
 * CacheAllFirst, and FindAll calls CacheAll before it returns the list.
 */
using System.Collections.Generic;

namespace Quaritro.Model
{
    /**
     * ENTITY = テーブルの内容が格納された型
     */
    public class SQLiteCacheAllEntityTableRepository<ENTITY> : SQLiteTableRepositoryBase<ENTITY> where ENTITY : class, new()
    {

        private List<ENTITY> _cache = new List<ENTITY>();

        public SQLiteCacheAllEntityTableRepository(SQLiteQueryExecutor queryExecutor, string tableName)
            : base(queryExecutor, tableName, SQLiteRepositoryCacheType.CacheAllFirst)
        {
        }

        protected List<ENTITY> cache { get { return _cache; } }

        /// <summary>全件取得</summary>
        public IEnumerable<ENTITY> FindAll()
        {
            CacheAll();
            // This is the live cached list, not a copy.
            return _cache;
        }

        protected override void RegisterCache(ENTITY entity)
        {
            _cache.Add(entity);
        }

        protected override void ExecClearCache()
        {
            _cache.Clear();
        }
    }
}
