/*
 * Looks up single rows of one table by a unique key column and keeps them in a dictionary
 * according to the cache policy. The constructor finds the entity member named like the key
 * column, and RegisterCache reads each entity's key through it to store the entity. FindOne and
 * FindMany check the dictionary first. On a miss they either call CacheAll and look again, or
 * query only the missing keys with bound parameters. With NoCache, FindMany uses the dictionary
 * only during one call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Linq;

namespace Quaritro.Model
{
    /**
     * ID = PK/UNIQUE indexを持つカラムの型
     * ENTITY = テーブルの内容が格納された型
     */
    public class SQLiteEntityTableRepository<ID, ENTITY> : SQLiteTableRepositoryBase<ENTITY> where ENTITY : class, new()
    {

        private string _searchKeyName;
        private Dictionary<ID, ENTITY> _cache = new Dictionary<ID, ENTITY>();
		/// <summary>
		/// The public property is tried first, and the field only when no property matches, so at
		/// most one of these is set.
		/// </summary>
		private PropertyInfo _idPropertyInfo;
		private FieldInfo _idFieldInfo;

        // キャッシュがない場合にクエリ結果のインデックスを参照するためのスクラッチ用リスト
        private List<int> _noCacheIndexes = new List<int>();
        /// <summary>
        /// Holds the ids to bind, aligned by position with _noCacheIndexes, so placeholder i binds
        /// the id for slot _noCacheIndexes[i]. Both lists are cleared at the start of every
        /// FindMany call.
        /// </summary>
        private List<object> _tmpBindParams = new List<object>();

        public SQLiteEntityTableRepository(SQLiteQueryExecutor queryExecutor, string tableName, string searchKeyName, SQLiteRepositoryCacheType cacheType)
            : base(queryExecutor, tableName, cacheType)
        {
            _searchKeyName = searchKeyName;
            Type type = typeof (ENTITY);
			_idPropertyInfo = type.GetProperty(searchKeyName);
			if(_idPropertyInfo == null)
			{
				_idFieldInfo = type.GetField(searchKeyName);
            }
            // This is only logged. RegisterCache then adds nothing, so cached lookups on this
            // repository find no rows.
            if (_idPropertyInfo == null && _idFieldInfo == null)
            {
                UnityEngine.Debug.LogError("Entity has no property or field : " + searchKeyName);
            }
        }

        protected string searchKeyName { get { return _searchKeyName; } }

        protected Dictionary<ID, ENTITY> cache { get { return _cache; } }

        /// <summary>ID指定</summary>
        public ENTITY FindOne(ID id)
        {

            string idStr = id.ToString();

            ENTITY entity = null;

            // リポジトリがキャッシュを持っている場合
            if (cacheType != SQLiteRepositoryCacheType.NoCache)
            {
                _cache.TryGetValue(id, out entity);
                if (entity != null)
                {
                    return entity;
                }
            }

            // The table is loaded through CacheAll and the id looked up once more. An id that is
            // still absent is logged, reported, and returned as null.
            if (cacheType == SQLiteRepositoryCacheType.CacheAllFirst)
            {
                CacheAll();
                _cache.TryGetValue(id, out entity);
                if (entity == null)
                {
                    UnityEngine.Debug.LogError("No data found. ID :" + id);
                    ErrorReportApi.SendClientErrorReport("sqlite: No data found. TABLE=" + tableName + ",ID=" + id);
                }

                return entity;
            }
            else
            {
                // For m_fes keyed by m_fes_id this gives SELECT * FROM `m_fes` WHERE `m_fes_id` =
                // ?, with the id bound to the placeholder rather than placed in the SQL text.
                string query = string.Format("SELECT * FROM `{0}` WHERE `{1}` = ?", tableName, searchKeyName);

                ENTITY[] entities = queryExecutor.ExecuteQuery<ENTITY>(query, new List<object> { id });

				if (entities == null || entities.Length == 0)
                {
					UnityEngine.Debug.LogError("No data found. Query : " + query);
                    ErrorReportApi.SendClientErrorReport("sqlite: No data found. Query=" + query);
                    return null;
                }
                // Duplicate matches are reported but tolerated; the first row is used.
                if (entities.Length >= 2)
                {
                    UnityEngine.Debug.LogWarning("ID is not unique. Query : " + query);
                    ErrorReportApi.SendClientErrorReport("sqlite: ID is not unique. Query : " + query);
                }

                // Only CacheOnDemand reaches this point with a cache. An empty result returned
                // earlier is not stored, so a missing id is queried again on every call.
                if (cacheType != SQLiteRepositoryCacheType.NoCache)
                {
                    _cache[id] = entities[0];
                }

                return entities[0];

            }
        }
        /// <summary>ID一致のリストを返却する。取得した順で返却する。</summary>
        public ENTITY[] FindMany(IList<ID> idList)
        {

            // The result is aligned by position with idList: slot i holds the entity for
            // idList[i], or null when it is not found. Duplicate ids each get their own slot.
            if (idList == null || idList.Count == 0)
            {
                return new ENTITY[0];
            }

            _noCacheIndexes.Clear();
            _tmpBindParams.Clear();

            ENTITY[] entities = new ENTITY[idList.Count];

            // キャッシュを使わない場合はここで全部取る
            if (cacheType == SQLiteRepositoryCacheType.NoCache)
            {
                for (int i = 0; i < entities.Length; i++)
                {
                    _noCacheIndexes.Add(i);
                    _tmpBindParams.Add(idList[i]);
                }
            }
            else
            {

                // キャッシュをエンティティに復元
                for (int i = 0; i < entities.Length; i++)
                {
                    ID id = idList[i];
                    ENTITY entity = null;
                    _cache.TryGetValue(id, out entity);
                    entities[i] = entity;
                    // A cache hit fills its slot directly. A miss records its slot index and its
                    // id at the same position of the two scratch lists.
                    if (entity == null)
                    {
                        _noCacheIndexes.Add(i);
                        _tmpBindParams.Add(idList[i]);
                    }
                }

                // 全部キャッシュがあった場合は下のクエリ処理をスキップ
                if (_noCacheIndexes.Count == 0)
                {
                    return entities;
                }
            }

            if (cacheType == SQLiteRepositoryCacheType.CacheAllFirst)
            {

                CacheAll();

            }
            else
            {

                // プレースフォルダ部を作成
                StringBuilder sb = new StringBuilder(string.Format("SELECT * FROM `{0}` WHERE `{1}` IN ( ?", tableName, searchKeyName));
                // One extra placeholder is added per missing id after the first, so three missing
                // ids give IN ( ?, ?, ? ). Both paths above guarantee at least one missing id by
                // this point.
                for (int i = 1; i < _noCacheIndexes.Count; i++)
                {
                    sb.Append(", ?");
                }
                sb.Append(" )");

                string query = sb.ToString();

                // The loop below reads the fetched rows back from _cache, so this call has to
                // leave them there, even under NoCache.
                ExecuteQueryAndCache(query, _tmpBindParams);

            }

            // 反映する
            for (int i = 0; i < _noCacheIndexes.Count; i++)
            {
                // An id still absent after loading is logged and reported, and its slot stays null
                // instead of failing the whole call.
                int idx = _noCacheIndexes[i];
                ID id = idList[idx];
                ENTITY entity = null;
                _cache.TryGetValue(id, out entity);
                if (entity == null)
                {
					UnityEngine.Debug.LogError("No data found. ID :" + id );
					ErrorReportApi.SendClientErrorReport("sqlite: No data found. TABLE=" + tableName + ",ID=" + id);
                    continue;
                }
                entities[idx] = entity;

            }

            // キャッシュなしの場合はキャッシュをクリア
            if (cacheType == SQLiteRepositoryCacheType.NoCache)
            {
                // Under NoCache the dictionary served only as a lookup for this call.
                _cache.Clear();
            }

            return entities;

        }
        /// <summary>全件取得</summary>
        public ENTITY[] FindAll()
        {

            // NoCache returns rows in query order. The other policies return one entity per
            // distinct key, in the dictionary's enumeration order.
            if (cacheType == SQLiteRepositoryCacheType.NoCache)
            {
                string query = string.Format("SELECT * FROM `{0}`", tableName);
                return queryExecutor.ExecuteQuery<ENTITY>(query, null);
            }
            else
            {
                CacheAll();
                return _cache.Values.ToArray();

            }

        }

        /// <summary>
        /// A later row with the same key replaces an earlier one. The cast unboxes, so the member's
        /// type must match ID exactly; for example, an int member with a long ID throws
        /// InvalidCastException.
        /// </summary>
        protected override void RegisterCache(ENTITY entity) {
            if(_idPropertyInfo != null)
			{
				ID id = (ID)_idPropertyInfo.GetValue(entity, null);
				_cache[id] = entity;
			}
            else if(_idFieldInfo != null)
            {
                ID id = (ID)_idFieldInfo.GetValue(entity);
                _cache[id] = entity;
            }
        }

        protected override void ExecClearCache()
        {
            _cache.Clear();
        }
    }
}
