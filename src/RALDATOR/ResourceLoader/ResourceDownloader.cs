/*
 * Queues file downloads separately for each queue type and runs each queue one file at a time in a
 * coroutine, showing a loading view and reporting one result to every waiting caller. The static
 * methods create one QueueResourceDownloader per QueueType on first use. Callers register
 * URL/save-path pairs, then start the queue either fire-and-forget or as a coroutine they can wait
 * on. Starting an empty queue reports Succeeded at once. A start call made while that queue is
 * already running only adds its view and callback to the list notified when the run ends. A failed
 * file prompts the user to retry. Quitting clears the queue, reports Failed and changes scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UniRx;

using SolteDor;
using SolteDor.Core;

using RALDATOR.UpperView;

namespace RALDATOR.ResourceLoader
{
    public static class ResourceDownloader
    {
        public enum DownloadResult
        {
            Succeeded,
            Failed,
        }

        public enum QueueType
        {
            /// <summary>
            /// デフォルトのキュー
            /// </summary>
            Default,

            /// <summary>
            /// バックグラウンドダウンロード用のキュー
            /// </summary>
            Background,
        }

        /// <summary>
        /// Default picks a view from the number of entries in the Default queue; None shows
        /// nothing.
        /// </summary>
        public enum LoadingResourceViewType
        {
            None,
            Default,
            FullScreen,
            CharaSD,
        }

        public enum DownloadErrorActionType
        {
            /// <summary>
            /// リソースを無視してダウンロードを継続する
            /// </summary>
            Skip,

            /// <summary>
            /// リソースのダウンロードを再試行する
            /// </summary>
            Retry,

            /// <summary>
            /// すべてのダウンロードを終了する
            /// </summary>
            Quit,
        }

        /// <summary>
        /// Thresholds for the Default view type: 5 or fewer files uses the small indicator, 6 to 20
        /// the chara SD view, and more than 20 the full-screen view.
        /// </summary>
        private const int FULLSCREEN_DOWNLOAD_COUNT = 20;
        private const int SMALLVIEW_DOWNLOAD_COUNT = 5;

        /// <summary>
        /// Holds one downloader per queue type, created by GetDownloader; entries are never
        /// removed, so queued items and run state last across calls.
        /// </summary>
        private static Dictionary<QueueType, QueueResourceDownloader> _downloaders = new Dictionary<QueueType, QueueResourceDownloader>();
        /// <summary>
        /// Set only when CreateAndShowLoadingView shows LoadingViewManager's Default indicator, so
        /// HideLoadingViewIfNeeded hides it once and never hides one it did not show.
        /// </summary>
        private static bool _isShowingLoadingView = false;

        private static QueueResourceDownloader GetDownloader(QueueType queueType)
        {
            QueueResourceDownloader downloader = null;
            // TryGetValue leaves the variable null when the key is missing, so the null check
            // covers a first use of the queue type.
            _downloaders.TryGetValue(queueType, out downloader);
            if (downloader == null)
            {
                downloader = new QueueResourceDownloader();
                _downloaders[queueType] = downloader;
            }
            return downloader;
        }

        public static void RegisterDownloadInfo(string url, string savePath, bool forceDownload = false, QueueType queueType = QueueType.Default, bool updateLastAccessTime = false)
        {
            // An existing file is not queued unless forceDownload is set; the checks are in
            // QueueResourceDownloader.RegisterDownloadInfo.
            GetDownloader(queueType).RegisterDownloadInfo(url, savePath, forceDownload, updateLastAccessTime);
        }

        public static void ClearDonwloadInfo(QueueType queueType = QueueType.Default)
        {
            GetDownloader(queueType).ClearDownloadInfo();
        }

        public static int GetRegisteredCount(QueueType queueType = QueueType.Default)
        {
            return GetDownloader(queueType).RegisteredCount;
        }

        public static void StartDownload(bool handleError, LoadingResourceViewType loadingViewType, Action<DownloadResult> completeCallback, QueueType queueType = QueueType.Default)
        {
            // With nothing queued the callback runs synchronously and no view is created.
            if (GetRegisteredCount(queueType) == 0)
            {
                completeCallback?.Invoke(DownloadResult.Succeeded);
                return;
            }

            ILoadingResourceView loadingView = CreateAndShowLoadingView(loadingViewType);
            // Passes true because the view was created here, so it is destroyed once the run
            // finishes.
            GetDownloader(queueType).StartDownload(handleError, loadingView, completeCallback, true);
        }

        public static void StartDownload(bool handleError, ILoadingResourceView loadingView, Action<DownloadResult> completeCallback, QueueType queueType = QueueType.Default)
        {
            if (GetRegisteredCount(queueType) == 0)
            {
                completeCallback?.Invoke(DownloadResult.Succeeded);
                return;
            }

            // Passes false because the caller owns this view; it is left in place after the run.
            GetDownloader(queueType).StartDownload(handleError, loadingView, completeCallback, false);
        }

        public static IEnumerator StartDownloadAndWait(bool handleError = true, LoadingResourceViewType loadingViewType = LoadingResourceViewType.Default, Action<DownloadResult> completeCallback = null, QueueType queueType = QueueType.Default)
        {
            if (GetRegisteredCount(queueType) == 0)
            {
                completeCallback?.Invoke(DownloadResult.Succeeded);
                yield break;
            }

            ILoadingResourceView loadingView = CreateAndShowLoadingView(loadingViewType);
            // Waits for the run to finish, including a run that was already in progress when this
            // was called.
            yield return GetDownloader(queueType).StartDownloadAndWait(handleError, loadingView, completeCallback, true);
        }

        public static IEnumerator StartDownloadAndWait(bool handleError, ILoadingResourceView loadingView, Action<DownloadResult> completeCallback = null, QueueType queueType = QueueType.Default)
        {
            if (GetRegisteredCount(queueType) == 0)
            {
                completeCallback?.Invoke(DownloadResult.Succeeded);
                yield break;
            }

            yield return GetDownloader(queueType).StartDownloadAndWait(handleError, loadingView, completeCallback, false);
        }

        public static ILoadingResourceView CreateAndShowLoadingView(LoadingResourceViewType type)
        {
            // Hides any small indicator left from an earlier call before a new view is chosen.
            HideLoadingViewIfNeeded();

            GameObject obj = null;
            switch(type)
            {
                case LoadingResourceViewType.Default:
                    //ダウンロード数が5以下の場合は小さなローディングを利用する
                    if (GetRegisteredCount() <= SMALLVIEW_DOWNLOAD_COUNT)
                    {
                        LoadingViewManager.Show(LoadingType.Default);
                        _isShowingLoadingView = true;
                        // The small indicator is not an ILoadingResourceView, so null is returned;
                        // PostprocessDownload hides it through the flag instead of destroying it.
                        return null;
                    }
                    
                    //5を超える場合はキャラクター付きのローディングを利用する
                    if (GetRegisteredCount() > FULLSCREEN_DOWNLOAD_COUNT)
                    {
                        obj = GameObjectUtil.InstantiateFromResources("Prefabs/FullScreenLoadingResourceView", null);
                        var fullscreen = obj.GetComponent<FullScreenLoadingResourceView>();
                        if (fullscreen != null)
                            fullscreen.ShowRandomCharaAtFirst();

                    }
                    else
                    {
                        obj = GameObjectUtil.InstantiateFromResources("Prefabs/DefaultLoadingResourceViewCharaSD", null);
                    }
                    UpperViewManager.Show(obj, UpperViewMode.Modal, UpperViewLayer.Loading, null, true);

                    break;

                case LoadingResourceViewType.FullScreen:
                    obj = GameObjectUtil.InstantiateFromResources("Prefabs/FullScreenLoadingResourceView", null);
                    UpperViewManager.Show(obj, UpperViewMode.Modal, UpperViewLayer.Loading, null, true);

                    break;

                case LoadingResourceViewType.CharaSD:
                    obj = GameObjectUtil.InstantiateFromResources("Prefabs/DefaultLoadingResourceViewCharaSD", null);
                    UpperViewManager.Show(obj, UpperViewMode.Modal, UpperViewLayer.Loading, null, true);

                    break;

                case LoadingResourceViewType.None:
                default:
                    return null;
            }

            if (obj != null)
            {
                var loadingView = obj.GetComponent<ILoadingResourceView>();
                // A prefab without the component is removed at once, and null is returned so
                // progress updates skip it.
                if (loadingView == null)
                {
                    UpperViewManager.HideAndDestroy(obj, null, true);
                    return null;
                }
                return loadingView;
            }
            else
            {
                return null;
            }
        }

        public static void HideLoadingViewIfNeeded()
        {
            if (!_isShowingLoadingView)
                return;

            LoadingViewManager.Hide(LoadingType.Default);
            _isShowingLoadingView = false;
        }

        /// <summary>
        /// Offers a retry only while retryCount is 0, 1 or 2. With retryCount at 3, or when the
        /// user answers no, it shows the error message, reports Quit and moves to the NameSetting
        /// scene.
        /// </summary>
        private static IEnumerator OnDownloadError(int retryCount, Action<DownloadErrorActionType> handleError)
        {
            if (retryCount < 3)
            {
                var retryFlag = false;
                yield return AlertManager.ShowYesNoAlertAndWait(ExternalTextController.Instance.GetText("connection_error_title"), ExternalTextController.Instance.GetText("connection_timeout_retry_message"),
                    ExternalTextController.Instance.GetText("common_button_yes"), ExternalTextController.Instance.GetText("common_button_no"), result =>
                {
                    retryFlag = result;
                }, UpperViewLayer.Alert, AlertManager.SizeType.Small, true);
                
                if (retryFlag)
                {
                    handleError?.Invoke(DownloadErrorActionType.Retry);
                    yield break;
                }
            }

            yield return AlertManager.ShowConfirmAlertAndWait(ExternalTextController.Instance.GetText("connection_error_title"), ExternalTextController.Instance.GetText("connection_error_message"));

            // The callback runs before the scene change, so ExecDownload has cleared the queue and
            // learned of Quit first.
            handleError?.Invoke(DownloadErrorActionType.Quit);
            SceneTransitionManager.GotoScene(SceneType.NameSetting, null, TransitionType.FadeBlack);
        }

        private class QueueResourceDownloader
        {
            /// <summary>
            /// A queued entry; duplicates are detected by matching both fields.
            /// </summary>
            private struct ResourceInfo
            {
                public string url;
                public string savePath;
            }

            /// <summary>
            /// One entry per start call, linking the caller's view and callback to the run that
            /// will notify them.
            /// </summary>
            private struct LoadingInfo
            {
                public ILoadingResourceView loadingView;
                public bool destroyLoadingViewOnComplete;
                public Action<DownloadResult> completeCallback;

                public LoadingInfo(ILoadingResourceView loadingView, bool destroyLoadingViewOnComplete, Action<DownloadResult> completeCallback)
                {
                    this.loadingView = loadingView;
                    this.destroyLoadingViewOnComplete = destroyLoadingViewOnComplete;
                    this.completeCallback = completeCallback;
                }
            }

            /// <summary>
            /// True while ExecDownload runs. Start calls use it to join the current run instead of
            /// starting a second coroutine.
            /// </summary>
            private bool _downloading;
            /// <summary>
            /// Null during a run and set just before ExecDownload ends; subscribers read it with
            /// .Value once the coroutine completes.
            /// </summary>
            private DownloadResult? _downloadResult;
            private Queue<ResourceInfo> _resourceInfoQueue = new Queue<ResourceInfo>();
            private List<LoadingInfo> _loadingViewInfoList = new List<LoadingInfo>();

            public void RegisterDownloadInfo(string url, string savePath, bool forceDownload, bool updateLastAccessTime)
            {
                //ファイル存在チェック
                if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(savePath))
                    return;

                // An existing file is deleted and queued again when forceDownload is set;
                // otherwise it is not queued, and its access time may be updated. If deletion
                // fails, the entry is logged and not queued.
                if (File.Exists(savePath))
                {
                    if (forceDownload)
                    {
                        try
                        {
                            File.Delete(savePath);
                        }
                        catch
                        {
                            Debug.LogError("Delete file failed : " + savePath);
                            return;
                        }
                    }
                    else
                    {
                        if (updateLastAccessTime)
                        {
                            try
                            {
                                File.SetLastAccessTime(savePath, DateTime.Now);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError(e.StackTrace);
                            }
                        }
                        return;
                    }
                }

                //すでに入っていたらキューに追加しない
                if (!_resourceInfoQueue.Any(info => info.url == url && info.savePath == savePath))
                {
                    _resourceInfoQueue.Enqueue(new ResourceInfo()
                    {
                        url = url,
                        savePath = savePath
                    });
                }
            }

            public void ClearDownloadInfo()
            {
                _resourceInfoQueue.Clear();
            }

            public int RegisteredCount { get { return _resourceInfoQueue.Count; } }

            /// <summary>
            /// When a run is already active, this call's handleError is not used; the running
            /// coroutine keeps its own value.
            /// </summary>
            public void StartDownload(bool handleError, ILoadingResourceView loadingView, Action<DownloadResult> completeCallback, bool destroyLoadingViewOnComplete)
            {
                _loadingViewInfoList.Add(new LoadingInfo(loadingView, destroyLoadingViewOnComplete, completeCallback));

                if (!_downloading)
                {
                    // PostprocessDownload runs after the coroutine completes, including after an
                    // early Quit exit.
                    Observable.FromCoroutine(() => ExecDownload(handleError))
                        .Subscribe(_ => PostprocessDownload(_downloadResult.Value));
                }
            }

            public IEnumerator StartDownloadAndWait(bool handleError, ILoadingResourceView loadingView, Action<DownloadResult> completeCallback, bool destroyLoadingViewOnComplete)
            {
                _loadingViewInfoList.Add(new LoadingInfo(loadingView, destroyLoadingViewOnComplete, completeCallback));

                if (!_downloading)
                {
                    bool finished = false;
                    Observable.FromCoroutine(() => ExecDownload(handleError))
                        .Subscribe(_ =>
                        {
                            finished = true;
                            PostprocessDownload(_downloadResult.Value);
                        });

                    // Waits for the subscription flag, which is set just before
                    // PostprocessDownload notifies the callbacks.
                    yield return new WaitUntil(() => finished);
                }
                else
                {
                    // Joins a run started elsewhere; that run's subscriber calls this caller's
                    // callback through the shared list.
                    yield return new WaitWhile(() => _downloading);
                }
            }

            /// <summary>
            /// Hides the small indicator, destroys only views marked as owned, and gives every
            /// registered callback the same result. It then clears the list so the next run starts
            /// with no entries.
            /// </summary>
            private void PostprocessDownload(DownloadResult result)
            {
                HideLoadingViewIfNeeded();

                if (_loadingViewInfoList.Count == 0)
                    return;

                foreach (var info in _loadingViewInfoList)
                {
                    if (info.loadingView != null && info.destroyLoadingViewOnComplete)
                        DestroyLoadingView(info.loadingView);
                    info.completeCallback?.Invoke(result);
                }
                _loadingViewInfoList.Clear();
            }

            /// <summary>
            /// Processes the queue from the head. An entry is only peeked and is dequeued after it
            /// is handled, so a retry downloads the same entry again.
            /// </summary>
            private IEnumerator ExecDownload(bool handleError)
            {
                _downloading = true;
                _downloadResult = null;

                int totalDownloadCount = _resourceInfoQueue.Count;
                int downloadedCount = 0;
                int retryCount = 0;

                foreach (var loadingViewInfo in _loadingViewInfoList)
                {
                    if (loadingViewInfo.loadingView != null)
                        loadingViewInfo.loadingView.UpdateProgress(downloadedCount, totalDownloadCount, 0);
                }

                while (_resourceInfoQueue.Count > 0)
                {
                    // Recomputed every loop because entries can be registered during a run.
                    // Example: 3 downloaded and 4 still queued gives a total of 7.
                    totalDownloadCount = downloadedCount + _resourceInfoQueue.Count;

                    var resourceInfo = _resourceInfoQueue.Peek();
                    bool succeeded = false;

                    // The lambda sets the captured succeeded flag. Reports with result None are
                    // still in progress and forward their fractional progress to the views.
                    yield return VCDownloadUtility.StartDownload(resourceInfo.url, resourceInfo.savePath, progressInfo =>
                    {
                        var progressResult = progressInfo.GetResult();

                        if (progressResult == VCDownloadResult.None)
                        {
                            foreach (var loadingViewInfo in _loadingViewInfoList)
                            {
                                if (loadingViewInfo.loadingView != null)
                                    loadingViewInfo.loadingView.UpdateProgress(downloadedCount, totalDownloadCount, progressInfo.progress);
                            }
                        }
                        else if (progressResult == VCDownloadResult.Success)
                        {
                            succeeded = true;
                        }
                        else
                        {
                            Debug.LogError("Download failed : " + resourceInfo.url);
                            succeeded = false;
                        }
                    });

                    // With handleError false, a failed entry is dropped and counted as downloaded,
                    // so the run still ends with Succeeded.
                    if (succeeded || !handleError)
                    {
                        downloadedCount++;
                        _resourceInfoQueue.Dequeue();
                        retryCount = 0;
                    }
                    else
                    {
                        // Starts as Retry, so the same entry is tried again unless the callback
                        // reports otherwise.
                        DownloadErrorActionType errorAction = DownloadErrorActionType.Retry;
                        yield return OnDownloadError(retryCount, action =>
                        {
                            errorAction = action;
                            if (action == DownloadErrorActionType.Quit)
                                _resourceInfoQueue.Clear();
                        });
                        
                        //リトライ回数を増やす
                        retryCount++;

                        // Skip moves past the entry and resets the consecutive-failure count, as a
                        // success does.
                        if (errorAction == DownloadErrorActionType.Skip)
                        {
                            downloadedCount++;
                            _resourceInfoQueue.Dequeue();
                            retryCount = 0;
                        }
                        else if (errorAction == DownloadErrorActionType.Quit)
                        {
                            // The queue was already cleared in the callback. The result is set to
                            // Failed before exit so the subscriber can notify waiters.
                            _downloading = false;
                            _downloadResult = DownloadResult.Failed;
                            yield break;
                        }
                    }

                    // After each entry the fraction is 1 only once every counted file is done, and
                    // 0 otherwise.
                    foreach (var loadingViewInfo in _loadingViewInfoList)
                    {
                        if (loadingViewInfo.loadingView != null)
                            loadingViewInfo.loadingView.UpdateProgress(downloadedCount, totalDownloadCount, downloadedCount == totalDownloadCount ? 1 : 0);
                    }
                }

                _downloading = false;
                _downloadResult = DownloadResult.Succeeded;
            }

            private static void DestroyLoadingView(ILoadingResourceView loadingView)
            {
                // Views shown through UpperViewManager are hidden and destroyed through it; other
                // views are destroyed directly.
                if (loadingView == null || loadingView.gameObject == null)
                    return;

                if (UpperViewManager.ExistsInUpper(loadingView.gameObject))
                    UpperViewManager.HideAndDestroy(loadingView.gameObject, null, true);
                else
                    UnityEngine.Object.Destroy(loadingView.gameObject);
            }
        }
    }
}
