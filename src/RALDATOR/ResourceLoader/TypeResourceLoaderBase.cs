/*
 * Loads Unity assets of one type by ID through a chain of sources: an in-memory cache, a file
 * saved locally, the Resources folder and, optionally, a download. The result is cached with
 * least-recently-used eviction. Callers supply per-ID functions for the download URL, save path
 * and Resources path, plus an ID check and a cache limit. Subclasses supply file reading,
 * downloading and per-asset setup. The synchronous ExecLoad and the coroutine ExecLoadAsync share
 * the cache maps, and concurrent asynchronous requests for one ID are merged into a single
 * callback list. When an asset is released, it is unloaded or destroyed according to the source it
 * came from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using UniRx;

using SolteDor;
using SolteDor.Core;

namespace RALDATOR.ResourceLoader
{
    /// <summary>
    /// RESOURCE must be a UnityEngine.Object, so a destroyed asset compares equal to null and can
    /// be passed to Resources.UnloadAsset or DestroyImmediate.
    /// </summary>
    public abstract class TypeResourceLoaderBase<ID, RESOURCE> where RESOURCE : UnityEngine.Object
    {
        /// <summary>
        /// リソースダウンロード先 URL
        /// </summary>
        protected Func<ID, string> _getDownloadURLFunc = null;

        /// <summary>
        /// Local フォルダへの保存パス
        /// </summary>
        protected Func<ID, string> _getSavePathFunc;

        /// <summary>
        /// Resources フォルダからの読み込みパス
        /// </summary>
        protected Func<ID, string> _getResourcesPathFunc;

        /// <summary>
        /// Optional; when it is null, any id whose ToString result is non-empty is accepted.
        /// </summary>
        protected Func<ID, bool> _validateIdFunc;

        /// <summary>
        /// キャッシュとして保持出来るリソースの数。
        /// ランダムにアクセスする可能性のあるリソースは、サーバーにダウンロードしてアクセスする毎にメモリを確保する事になるので、
        /// 可能な限りキャッシュして再利用する
        /// 0 を指定すると上限なしでキャッシュする
        /// </summary>
        protected int _maxCacheCount;

        /// <summary>
        /// リソースのダウンロード、読み込みに失敗した時には、ロード失敗を意味する特別なリソースをロードして、そのリソースを返す
        /// </summary>    
        protected Func<ID, string> _getDefaultResourcesPathFunc;


        /// <summary>
        /// All the maps below are keyed by the id's ToString result, so two ids with equal strings
        /// share one entry.
        /// </summary>
        protected Dictionary<string, RESOURCE> _idToResourceMap = new Dictionary<string, RESOURCE>();
        /// <summary>
        /// Holds the callbacks waiting on an async load that is in progress. An entry exists only
        /// from the first request until CallStackedCallbacks flushes it.
        /// </summary>
        protected Dictionary<string, List<Action<RESOURCE>>> _idToCallbackListMap = new Dictionary<string, List<Action<RESOURCE>>>();
        /// <summary>
        /// Records whether an id's asset came from Resources (true) or from a file or download
        /// (false). ReleaseResource uses this to choose how to free the asset.
        /// </summary>
        protected Dictionary<string, bool> _resourcesFlagMap = new Dictionary<string, bool>();

        /// <summary>
        /// Ordered from oldest to newest access. RegisterCache moves an id to the end, and eviction
        /// removes ids from the front.
        /// </summary>
        protected List<string> _accessedIdList = new List<string>();

        /// <summary>
        /// Holds fallback assets keyed by Resources path. The map is created on first use and kept
        /// outside the least-recently-used list, so fallbacks are never evicted.
        /// </summary>
        protected Dictionary<string, RESOURCE> _defaultTextureMap = null;

        public TypeResourceLoaderBase( Func<ID, string> getDownloadURLFunc,
                                       Func<ID, string> getSavePathFunc,
                                       Func<ID, string> getResourcesPathFunc,
                                       Func<ID, bool> validateIdFunc,
                                       int maxCacheCount,
                                       Func<ID, string> getDefaultResourcesPathFunc = null )
        {
            _getDownloadURLFunc = getDownloadURLFunc;
            _getSavePathFunc = getSavePathFunc;
            _getResourcesPathFunc = getResourcesPathFunc;
            _validateIdFunc = validateIdFunc;
            _maxCacheCount = maxCacheCount;
            _getDefaultResourcesPathFunc = getDefaultResourcesPathFunc;
        }

        /// <summary>
        /// Raised with the asset just before it is unloaded or destroyed.
        /// </summary>
        public event Action<RESOURCE> onPreDestoryResource;

        /// <summary>
        /// キャッシュ、Local ファイル、Resources フォルダから同期で読み込み
        /// </summary>
        public virtual RESOURCE Load( ID id )
        {
            // Synchronous load with the fallback enabled, so a failure returns the default
            // resource when one is configured.
            return ExecLoad( id, false );
        }

        // fromAsyncOperation : trueの時、読み込みに失敗してもデフォルトリソース読み込みは行わない
        protected RESOURCE ExecLoad( ID id, bool fromAsyncOperation )
        {
            string idString = IdToString( id );
            if ( idString == null )
            {
                return null;
            }

            // On a cache hit the path lookups below are skipped, and the hit is registered again
            // further down, which marks it as most recently used.
            RESOURCE loadedResource = GetResourceFromCache( idString );

            // Local に保存したファイルから読み込む
            string path = null;
            if ( loadedResource == null &&
                 _getSavePathFunc != null )
            {
                path = _getSavePathFunc( id );
            }

            if ( ReadFromLocalFileSupported() &&
                 !string.IsNullOrEmpty( path ) &&
                 System.IO.File.Exists( path ) )
            {
                loadedResource = ReadFromLocalFile( path );
                // The flag is set even if decoding fails. If the Resources step then runs, it
                // overwrites the flag with true.
                _resourcesFlagMap[ idString ] = false;

                if ( loadedResource != null )
                {
                    InitializeResource( loadedResource );
                }

                LogReadLocalFile( loadedResource, path );
                UpdateLastAccessTime( path );
            }

            // Resources フォルダに存在していたら読み込む
            string resourcesPath = null;
            if ( loadedResource == null &&
                 _getResourcesPathFunc != null )
            {
                resourcesPath = _getResourcesPathFunc( id );
            }
            // This path is only set when the cache and file steps produced nothing and a Resources
            // path function exists.
            if ( !string.IsNullOrEmpty( resourcesPath ) )
            {
                loadedResource = ReadFromResources( resourcesPath );
                _resourcesFlagMap[ idString ] = true;

                if ( loadedResource != null )
                {
                    InitializeResource( loadedResource );
                }

                LogReadResources( loadedResource, resourcesPath );
            }

            // 読み込み成功
            if ( loadedResource != null )
            {
                // This also refreshes recency for cache hits. Registering the same object again
                // does not release it.
                RegisterCache( idString, loadedResource );

                return loadedResource;
            }

            // 読み込み失敗
            if ( !fromAsyncOperation )
            {
                Debug.LogError( string.Format( "[ResourceLoader] Read resource failed : {0}", idString ) );

                // Asynchronous callers pass fromAsyncOperation true, so they can move on to a
                // download and apply the fallback themselves.
                if ( _getDefaultResourcesPathFunc != null ) // デフォルトリソースを返す
                {
                    return LoadDefaultResource( id );
                }
            }

            return null;
        }

        public virtual void LoadAsync( ID id, Action<RESOURCE> loadCompleteCallback )
        {
            Observable.FromCoroutine( () =>
            {
                // Async reads from local sources with no download.
                return ExecLoadAsync( id, loadCompleteCallback, true, false );
            } )
            .Subscribe();
        }

        public virtual void LoadOrDownload( ID id, Action<RESOURCE> loadCompleteCallback )
        {
            Observable.FromCoroutine( () =>
            {
                // Reads the cache, saved file and Resources synchronously through ExecLoad, and
                // downloads only if that finds nothing.
                return ExecLoadAsync( id, loadCompleteCallback, false, true );
            } )
            .Subscribe();
        }

        public virtual void LoadAsyncOrDownload( ID id, Action<RESOURCE> loadCompleteCallback )
        {
            Observable.FromCoroutine( () =>
            {
                // Async reads from local sources first, then a download if they find nothing.
                return ExecLoadAsync( id, loadCompleteCallback, true, true );
            } )
            .Subscribe();
        }

        /// <summary>
        /// loadLocalAsync chooses between a cache-only check followed by asynchronous file and
        /// Resources reads, or a full synchronous ExecLoad. tryDownload adds a download step after
        /// either path.
        /// </summary>
        protected IEnumerator ExecLoadAsync( ID id, Action<RESOURCE> loadCompleteCallback, bool loadLocalAsync, bool tryDownload )
        {
            string idString = IdToString( id );
            if ( idString == null )
            {
                // An invalid id completes at once with null; no fallback resource is used.
                if ( loadCompleteCallback != null )
                {
                    loadCompleteCallback( null );
                }
                yield break;
            }

            RESOURCE loadedResource = null;
            if ( loadLocalAsync )
            {
                // キャッシュ上にあったら返す
                loadedResource = GetResourceFromCache( idString );
                if ( loadedResource != null )
                {
                    // Registering the hit again moves the id to the newest end of the access list.
                    RegisterCache( idString, loadedResource );

                    if ( loadCompleteCallback != null )
                    {
                        loadCompleteCallback( loadedResource );
                    }
                    yield break;
                }
            }
            else
            {
                // Passing true suppresses the fallback here, so a failed local read can still fall
                // through to the download.
                loadedResource = ExecLoad( id, true );
                if ( loadedResource != null )
                {
                    if ( loadCompleteCallback != null )
                    {
                        loadCompleteCallback( loadedResource );
                    }
                    yield break;
                }
            }

            // すでに読込中の場合、コールバックだけスタックに追加
            if ( _idToCallbackListMap.ContainsKey( idString ) )
            {
                if ( loadCompleteCallback != null )
                {
                    Debug.Log( "[ResourceLoader] Add to callback stack : " + idString );
                    // Only the first request runs the load, and later requests for the same id
                    // wait for its result. A null callback is not queued.
                    _idToCallbackListMap[ idString ].Add( loadCompleteCallback );
                }
                yield break;
            }

            // 初回はコールバック上のリストを作る
            List<Action<RESOURCE>> callbackList = ListPool<Action<RESOURCE>>.Get();
            // The first caller's callback is stored even when it is null; CallStackedCallbacks
            // skips null entries.
            callbackList.Add( loadCompleteCallback );
            // The entry is registered before the first yield, so requests that arrive while this
            // coroutine waits find it and queue up behind it.
            _idToCallbackListMap.Add( idString, callbackList );

            // Local に保存したファイルから読み込む
            string savePath = null;
            // loadedResource is still null here in both modes, so savePath is computed whenever a
            // save function exists. The download step also uses it as its target.
            if ( loadedResource == null &&
                 _getSavePathFunc != null )
            {
                savePath = _getSavePathFunc( id );
            }

            if ( loadLocalAsync )
            {
                if ( ReadFromLocalFileAsyncSupported() &&
                     !string.IsNullOrEmpty( savePath ) &&
                     System.IO.File.Exists( savePath ) )
                {
                    yield return ReadFromLocalFileAsync( savePath, ( RESOURCE res ) => { loadedResource = res; } );
                    _resourcesFlagMap[ idString ] = false;

                    LogReadLocalFile( loadedResource, savePath );
                    UpdateLastAccessTime( savePath );
                }

                // Resources フォルダに存在していたら読み込む
                string resourcesPath = null;
                if ( loadedResource == null &&
                     _getResourcesPathFunc != null )
                {
                    resourcesPath = _getResourcesPathFunc( id );
                }

                if ( !string.IsNullOrEmpty( resourcesPath ) )
                {
                    yield return ReadFromResourcesAsync( resourcesPath, ( RESOURCE res ) => { loadedResource = res; } );
                    _resourcesFlagMap[ idString ] = true;

                    LogReadResources( loadedResource, resourcesPath );
                }
            }

            // ダウンロードして読み込む
            if ( tryDownload )
            {
                string url = null;
                if ( loadedResource == null &&
                     _getDownloadURLFunc != null )
                {
                    url = _getDownloadURLFunc( id );
                }

                if ( !string.IsNullOrEmpty( url ) )
                {
                    // savePath is null when no save function is set; how that case is handled is
                    // left to the subclass's DownloadAndGetResource.
                    yield return DownloadAndGetResource( url, savePath, ( RESOURCE res ) => { loadedResource = res; } );
                    // Downloaded assets are flagged false, so they are destroyed rather than
                    // unloaded when released.
                    _resourcesFlagMap[ idString ] = false;

                    LogDownload( loadedResource, url );
                    UpdateLastAccessTime( savePath );
                }
            }

            // 読み込み成功
            if ( loadedResource != null )
            {
                // Only assets from the async file, Resources or download steps reach this point,
                // because results from ExecLoad returned earlier and were already initialized
                // there.
                InitializeResource( loadedResource );
                RegisterCache( idString, loadedResource );
            }
            else // 読み込み失敗
            {
                Debug.LogError( string.Format( "[ResourceLoader] Read resource failed : {0}", idString ) );

                if ( _getDefaultResourcesPathFunc != null ) // デフォルトリソースを返す
                {
                    // Every waiting callback, including queued ones, receives the same fallback
                    // asset or null.
                    loadedResource = LoadDefaultResource( id );
                }
            }

            // スタックされたコールバックを呼び出す
            CallStackedCallbacks( idString, loadedResource );
        }

        protected RESOURCE LoadDefaultResource( ID id )
        {
            if ( _defaultTextureMap == null )
            {
                _defaultTextureMap = new Dictionary<string, RESOURCE>();
            }

            // Fallbacks are looked up by path, so ids that map to the same fallback path share one
            // asset.
            string resourcesPath = _getDefaultResourcesPathFunc( id );
            if ( resourcesPath != null )
            {
                if ( _defaultTextureMap.ContainsKey( resourcesPath ) ) // すでにデフォルトリソースが読み込まれていたら返す
                {
                    return _defaultTextureMap[ resourcesPath ];
                }
                else
                {
                    RESOURCE res = ReadFromResources( resourcesPath );
                    // A null result is stored too, so a missing fallback is not looked up in
                    // Resources again.
                    _defaultTextureMap.Add( resourcesPath, res );
                    return res;
                }
            }

            return null;
        }

        protected virtual RESOURCE ReadFromResources( string path )
        {
            return UnityEngine.Resources.Load< RESOURCE >( path );
        }

        protected virtual IEnumerator ReadFromResourcesAsync( string path, Action< RESOURCE > callback )
        {
            // Typed LoadAsync: the asset of the requested type at the path is returned, as in the
            // synchronous load.
            ResourceRequest request = UnityEngine.Resources.LoadAsync( path, typeof( RESOURCE ) );
            yield return request;
            callback( request.asset as RESOURCE );
        }

        /// <summary>
        /// When a subclass reports false, the file step is skipped and loading goes straight to
        /// Resources.
        /// </summary>
        protected abstract bool ReadFromLocalFileSupported();
        protected abstract RESOURCE ReadFromLocalFile( string path );

        protected abstract bool ReadFromLocalFileAsyncSupported();
        protected abstract IEnumerator ReadFromLocalFileAsync( string path, Action< RESOURCE > callback );

        /// <summary>
        /// If the callback is never invoked, loadedResource stays null and the load counts as
        /// failed.
        /// </summary>
        protected abstract IEnumerator DownloadAndGetResource( string url, string savePath, Action< RESOURCE > callback );

        /// <summary>
        /// Runs on each newly read asset before it is cached; fallback assets do not go through it.
        /// </summary>
        protected abstract void InitializeResource( RESOURCE resource );

        protected void RegisterCache( string idString, RESOURCE resource )
        {
            if ( _idToResourceMap.ContainsKey( idString ) )
            {
                RESOURCE prevCachedTexture = _idToResourceMap[ idString ];
                // Because of Unity's null check, a previous entry that was already destroyed is
                // not released a second time.
                if ( prevCachedTexture != null &&
                     prevCachedTexture != resource )
                {
                    ReleaseResource( idString, prevCachedTexture ); // 別のリソースが上書きするので、解放する
                }
            }

            // キャッシュに格納
            _idToResourceMap[ idString ] = resource;

            // アクセス順記録用リストにも格納
            int index = _accessedIdList.IndexOf( idString );
            if ( index >= 0 )
            {
                _accessedIdList.RemoveAt( index );
            }
            // Example with a limit of 2: the list [a, b] becomes [b, a] when a is registered
            // again. Registering c then gives [b, a, c], so overNum is 1 and b is evicted.
            _accessedIdList.Add( idString );

            // キャッシュ数が多くなったら古いものからキャッシュクリアする 
            int overNum = _accessedIdList.Count - _maxCacheCount;
            // A limit of 0 or less disables eviction.
            if ( _maxCacheCount > 0 &&
                 overNum > 0 )
            {
                ClearOldCaches( overNum );
            }
        }

        protected void ReleaseResource( string idString, RESOURCE target )
        {
            // Listeners are called while the asset is still valid.
            if ( onPreDestoryResource != null )
            {
                onPreDestoryResource( target );
            }

            bool isResource = false;
            // A missing flag leaves isResource false, so an asset of unknown origin is destroyed.
            _resourcesFlagMap.TryGetValue( idString, out isResource );
            if ( isResource )
            {
                UnityEngine.Resources.UnloadAsset( target ); // Resources 下のオブジェクトは、明示的にUnloadする必要あり
            }
            else
            {
                // DestroyImmediate frees the object at once instead of at the end of the frame.
                UnityEngine.Object.DestroyImmediate( target );
            }                

            _resourcesFlagMap.Remove( idString );
        }

        /// <summary>
        /// キャッシュからリソースを読み込む
        /// </summary>
        private RESOURCE GetResourceFromCache( string idString )
        {
            RESOURCE loadedResource = null;
            if ( _idToResourceMap.ContainsKey( idString ) )
            {
                loadedResource = _idToResourceMap[ idString ];

                LogReadCache( loadedResource, idString );
                if ( loadedResource == null ) // キャッシュが何者かによって消されていたら、キャッシュを更新する
                {
                    // Dropping the dead entry lets the caller fall through to the file, Resources
                    // or download steps.
                    _accessedIdList.Remove( idString );
                    _idToResourceMap.Remove( idString );
                }
            }

            return loadedResource;
        }

        /// <summary>
        /// スタックされたコールバックを呼び出す
        /// </summary>
        private void CallStackedCallbacks( string idString, RESOURCE resource )
        {
            if ( !_idToCallbackListMap.ContainsKey( idString ) )
            {
                return;
            }

            var callbackList = _idToCallbackListMap[ idString ];
            // Callbacks run in the order they were queued, starting with the first caller.
            foreach ( var cb in callbackList )
            {
                if ( cb != null )
                {
                    cb( resource );
                }
            }

            // The entry is removed before the list goes back to the pool, so a later request for
            // this id starts a fresh load.
            _idToCallbackListMap.Remove( idString );
            ListPool<Action<RESOURCE>>.Release( callbackList );
        }

        /// <summary>
        /// ID を String に変換
        /// </summary>
        private string IdToString( ID id )
        {
            // Validation runs before ToString. Either failure logs the id and returns null, and
            // callers treat that as nothing to do or as a null result.
            if ( _validateIdFunc != null &&
                 !_validateIdFunc( id ) )
            {
                Debug.LogError( "[ResourceLoader] Invalid id : " + id );
                return null;
            }

            string idString = id.ToString();

            // ToString の結果が null または空文字列の時は不正値として扱う
            if ( string.IsNullOrEmpty( idString ) )
            {
                Debug.LogError( "[ResourceLoader] Invalid id : " + id );
                return null;
            }

            return idString;
        }

        private void UpdateLastAccessTime( string path )
        {
            // Callers may pass a null path, which File.Exists reports as false, so nothing
            // happens. Errors from setting the time are logged, not thrown, so loading continues.
            if ( System.IO.File.Exists( path ) )
            {
                try
                {
                    System.IO.File.SetLastAccessTime( path, DateTime.Now );
                }
                catch ( Exception ex )
                {
                    Debug.LogError( ex.StackTrace );
                }
            }
        }

        /// <summary>
        /// キャッシュ解放
        /// </summary>
        public void ClearCache( ID id )
        {
            string idString = IdToString( id );
            if ( idString == null )
            {
                return;
            }

            ExecClearCache( idString );
            // Removes every occurrence of the id from the access list, not just the first.
            _accessedIdList.RemoveAll( ( string str ) => { return str.Equals( idString ); } );
        }

        // 古いものからキャッシュ削除
        public void ClearOldCaches( int count )
        {
            // Example: a count of 5 with 3 tracked ids releases 3.
            int releaseNum = Mathf.Min( count, _accessedIdList.Count ); // 最初から Count 以上の内容をキャッシュ削除する事は無い

            for ( int i = 0; i < releaseNum; i++ )
            {
                // Ids at the front of the list are the least recently used.
                ExecClearCache( _accessedIdList[ i ] ); //  Key の数とアクセス数が一致しない事もあり得る
            }

            _accessedIdList.RemoveRange( 0, releaseNum );
        }

        public virtual void ClearCacheAll()
        {
            // The keys are copied first because ExecClearCache removes entries, and modifying a
            // Dictionary while enumerating it throws.
            List<string> idStringKeyList = _idToResourceMap.Keys.ToList();
            foreach ( string idString in idStringKeyList )
            {
                ExecClearCache( idString );
            }

            _accessedIdList.Clear();

            // resources.loadで読み込んだリソースの解放
            if ( _defaultTextureMap != null )
            {
                foreach ( RESOURCE obj in _defaultTextureMap.Values )
                {
                    if ( obj != null )
                    {
                        // Fallbacks come from Resources, so they are unloaded rather than
                        // destroyed.
                        UnityEngine.Resources.UnloadAsset( obj );
                    }
                }

                _defaultTextureMap.Clear();
            }
        }

        // キャッシュ上のリソース解放
        private void ExecClearCache( string idString )
        {
            if ( !_idToResourceMap.ContainsKey( idString ) )
            {
                return;
            }

            if ( _idToResourceMap[ idString ] != null )
            {
                // A destroyed entry is only removed from the map; it is not released again.
                ReleaseResource( idString, _idToResourceMap[ idString ] );
            }

            _idToResourceMap.Remove( idString );

            // 読み込み中に削除された時は、待機中のコールバックに null を返す
            CallStackedCallbacks( idString, null );
        }

        public void RegisterDownloadInfo( ID id, ResourceDownloader.QueueType queue = ResourceDownloader.QueueType.Default )
        {
            // Both a URL and a save path are required; if either is missing, the method logs an
            // error and registers nothing.
            string url = _getDownloadURLFunc != null ? _getDownloadURLFunc( id ) : null;
            string saveFilePath = _getSavePathFunc != null ? _getSavePathFunc( id ) : null;

            if ( string.IsNullOrEmpty( url ) )
            {
                Debug.LogError( "[ResourceLoader] Register Download faild. URL is empty : " + IdToString( id ) );
                return;
            }

            if ( string.IsNullOrEmpty( saveFilePath ) )
            {
                Debug.LogError( "[ResourceLoader] Register Download faild. SavePath is empty : " + IdToString( id ) );
                return;
            }

            ResourceDownloader.RegisterDownloadInfo( url, saveFilePath, false, queue, false );
        }

        public void DeleteFile( ID id, bool clearCache )
        {
            if ( clearCache )
            {
                // Clearing first releases the in-memory copy before its file is removed.
                ClearCache( id );
            }

            string savePath = _getSavePathFunc != null ? _getSavePathFunc( id ) : null;
            if ( !string.IsNullOrEmpty( savePath ) &&
                 System.IO.File.Exists( savePath ) )
            {
                try
                {
                    System.IO.File.Delete( savePath );
                }
                catch
                {
                    // A failed delete is logged and not rethrown.
                    Debug.LogError( "[ResourceLoader] Delete file failed : " + savePath );
                }
            }
        }

        private void LogReadCache( RESOURCE loadedResource, string idString )
        {
            if ( loadedResource != null )
            {
                Debug.Log( "[ResourceLoader] Read from cache : " + idString );
            }
            else
            {
                Debug.Log( "[ResourceLoader] Cached resource may be released  : " + idString );
            }
        }

        private void LogReadLocalFile( RESOURCE loadedResource, string path )
        {
            if ( loadedResource != null )
            {
                Debug.Log( "[ResourceLoader] Read from local file : " + path );
            }
            else
            {
                Debug.LogError( "[ResourceLoader] Read from local file failed : " + path );
            }
        }

        private void LogReadResources( RESOURCE loadedResource, string path )
        {
            if ( loadedResource != null )
            {
                Debug.Log( "[ResourceLoader] Read from Resources directory : " + path );
            }
            else
            {
                // A failed local read or download logs an error, while a miss in Resources only
                // logs a warning.
                Debug.LogWarning( "[ResourceLoader] Read from Resouces directory failed : " + path );
            }
        }

        private void LogDownload( RESOURCE loadedResource, string url )
        {
            if ( loadedResource != null )
            {
                Debug.Log( "[ResourceLoader] Download file : " + url );
            }
            else
            {
                Debug.LogError( "[ResourceLoader] Download file failed : " + url );
            }
        }
    }
}
