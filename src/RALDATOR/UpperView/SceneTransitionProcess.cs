/*
 * Coordinates scene changes: it keeps a bounded history of visited scenes, raises disappear, exit,
 * enter and appear steps on active ITransitionHandler components, covers the screen with a tap
 * blocker and a transition view, unloads the current scene and its extra scenes, and loads the
 * next. GotoScene, BackScene and GotoBackScene all go through ExecGotoScene, which starts
 * GotoSceneCoroutine, or queues the request while handlers run their enter step so that
 * EnterSceneCoroutine can replay it. StartUpScene runs the same enter path for the scene already
 * active at launch. ShowTransitionViewOnly can run the first steps early and set the _isPreDone
 * flags so that the next GotoSceneCoroutine skips them.
 */
namespace RALDATOR.UpperView
{
	using System.Collections;
	using System.Collections.Generic;
    using System.Linq;
    using System;
	using UnityEngine;
    using UnityEngine.SceneManagement;
    using UniRx;

    /// <summary>
    /// シーン全体の遷移を管理調停するマネージャー. 
    /// </summary>
    public class SceneTransitionProcess : MonoBehaviourWithInit
    {
        // ----------------------------------------------------------------
        #region [プロパティ]
        //

        // 前のシーン.
        public SceneType? prevScene { get; private set; }

        // 現在のシーン.
        public SceneType currentScene { get; private set; }

        // 次のシーン.
        public SceneType? nextScene { get; private set; }

        // 次のシーンで遷移するトランジションの種類.
        public TransitionType currentTransitionType { get; private set; }

        /// <summary>
        /// 現在のシーン情報パラメーター.
        /// </summary>
        public object currentSceneParam { get; private set; }



        /// <summary>
        /// One history entry: a visited scene and the parameter that is passed again when going
        /// back to it.
        /// </summary>
        private class TransitionHistory
        {
            public SceneType sceneType;
            public object sceneParam;
        }

        /// <summary>
        /// A transition request held back while handlers run OnEnterScene; a null transitionType
        /// means the default type is chosen later.
        /// </summary>
        private class GotoSceneInfo
        {
            public SceneType toScene;
            public object sceneParam;
            public TransitionType? transitionType;
        }
        //
        #endregion

        // ----------------------------------------------------------------
        #region [フィールド]
        //

        LinkedList<TransitionHistory> _transitionHistoryList = new LinkedList<TransitionHistory>();

        // 現在のトランジション表示.
        private GameObject _currentTransition;

        // タッチブロック.
        private GameObject _tapBlocker;

        /// <summary>
        /// Holds only the latest deferred request; a second request made during the same enter step
        /// overwrites the first.
        /// </summary>
        private GotoSceneInfo _waitingGotoSceneInfo;

        /// <summary>
        /// OnEnterScene の処理中かどうか.
        /// </summary>
        private bool _isDuringOnEnterScene;


        /// <summary>
        /// トランジション表示処理はプリ実行済みか.
        /// </summary>
        /// 
        private bool _isPreDoneShowTransition;

        /// <summary>
        /// シーン消失前イベント処理はプリ実行済みか.
        /// </summary>
        /// 
        private bool _isPreDoneOnDisappearScene;
        #endregion

        // ----------------------------------------------------------------
        #region [Unity コールバック]
        //
        protected override void Init()
        {
            // The scene is recognised only if its name exactly matches a SceneType member;
            // otherwise currentScene keeps the enum's zero value.
            var sceneName = SceneManager.GetActiveScene().name;
            if (Enum.IsDefined(typeof(SceneType), sceneName)) {
                this.currentScene = (SceneType)Enum.Parse(typeof(SceneType), sceneName, true);
            }
            this.prevScene = null;
            this.currentSceneParam = null;

            this.nextScene = null;
        }
        //
        #endregion

        // ----------------------------------------------------------------
        #region [パブリックメソッド]
        //
        public void StartUpScene()
        {
            // The startup scene becomes the first history entry with a null parameter, so going
            // back to it passes null.
            AddHistory(new TransitionHistory() { sceneType = this.currentScene, sceneParam = null });

            // Cancels any transition coroutine still running on this component before the startup
            // sequence begins.
            StopAllCoroutines();
            StartCoroutine(this.StartUpSceneCoroutine());
        }

        /// <summary>
        /// シーンを指定して遷移する. 現在のシーンで OnExitScene が呼ばれる.
        /// </summary>
        public void GotoScene(SceneType toScene, object sceneParam, TransitionType? transitionType = null)
        {
            // The target is recorded before moving, so the last history entry is always the scene
            // being entered, which BackScene and CanBackScene rely on.
            AddHistory(new TransitionHistory() { sceneType = toScene, sceneParam = sceneParam });
            this.ExecGotoScene(toScene, sceneParam, transitionType);
        }


        /// <summary>
        /// 履歴を遡って戻る. 履歴なしの場合はなにもしない.
        /// </summary>
        public bool BackScene(TransitionType? transitionType = null)
        {
            // PopLastHistory drops the current scene's entry and returns the one before it; e.g.
            // [Home, Shop, Card] moves to Shop with its saved parameter and leaves [Home, Shop].
            // With a single entry, that entry is removed, null comes back and false is returned.
            var history = PopLastHistory();

            if (history != null) {
                this.ExecGotoScene(history.sceneType, history.sceneParam, transitionType);
                return true;
            }
            else {
                return false;
            }
        }


        /// <summary>
        /// 指定されたシーンに戻る. 履歴の末尾を一件削除する.
        /// </summary>
        public void GotoBackScene(SceneType toScene, object sceneParam, TransitionType? transitionType = null)
        {
            // Only the current scene's entry is dropped and toScene is not recorded; e.g. [Home,
            // Shop, Card] with toScene Home leaves [Home, Shop].
            PopLastHistory();
            this.ExecGotoScene(toScene, sceneParam, transitionType);
        }


        void ExecGotoScene(SceneType toScene, object sceneParam, TransitionType? transitionType)
        {
            // While handlers run their enter step, starting now would call StopAllCoroutines and
            // cut EnterSceneCoroutine short, so the request is stored and replayed once that step
            // ends.
            if (this._isDuringOnEnterScene) {
                this._waitingGotoSceneInfo = new GotoSceneInfo() { toScene = toScene, sceneParam = sceneParam, transitionType = transitionType };
            }
            else {
                // Discards any older queued request so it cannot be replayed after this
                // transition.
                this._waitingGotoSceneInfo = null;
                StopAllCoroutines();
                StartCoroutine(GotoSceneCoroutine(toScene, sceneParam, transitionType));
            }
        }



        /// <summary>
        /// シーン遷移し直前のシーンに戻れるか.
        /// </summary>
        public bool CanBackScene()
        {
            // Two entries are needed because the last one is the current scene; with one entry
            // there is nothing behind it to go back to.
            return _transitionHistoryList.Count >= 2;
        }


        /// <summary>
        /// トランジション演出だけを表示する.
        /// </summary>
        public void ShowTransitionViewOnly(TransitionType transitionType, bool executeOnDisappearScene, System.Action onFinishAnimation)
        {
            // Only one transition view may exist at a time, so a second call is logged and
            // ignored.
            if (this._currentTransition != null) {
                Debug.LogError("Transitionview is already shown.");
                return;
            }

            // These flags let the next GotoSceneCoroutine keep this type and view instead of
            // choosing and creating new ones.
            this._isPreDoneShowTransition = true;
            this.currentTransitionType = transitionType;

            if (executeOnDisappearScene) {
                // The next GotoSceneCoroutine sees this flag, skips its own disappear step once
                // and then clears the flag.
                this._isPreDoneOnDisappearScene = true;

                SceneTransitionManager.onDisappearScene.Invoke();
                var handlers = FindTransitionHandlers();
                if ((handlers != null) && (handlers.Count() > 0)) {
                    // Every handler's OnDisappearScene runs in parallel, and WhenAll emits once
                    // all of them have finished or failed.
                    var disapearSceneStreams = handlers.Select(handler => 
                        Observable.FromCoroutine(() => handler.OnDisappearScene())
                        .DoOnError(e => {
                            // Errors are reported and then end that handler's stream as a
                            // completion.
                            OnTransitionError(e, TransitionEventType.DisapperScene);
                            return;
                        }).CatchIgnore()
                    );
                    // The subscription is not awaited, so this method returns before the view
                    // appears; completion is signalled only through onFinishAnimation.
                    disapearSceneStreams.WhenAll().Subscribe(_ =>
                    {
                        ExecShowTransitionView(transitionType, onFinishAnimation);
                    });
                }
                else {
                    this.ExecShowTransitionView(transitionType, onFinishAnimation);
                }
            }
            else {
                this.ExecShowTransitionView(transitionType, onFinishAnimation);
            }
        }


        void ExecShowTransitionView(TransitionType transitionType, System.Action onFinishAnimation)
        {
            // Uses currentTransitionType, which the caller has just set to the same value as the
            // transitionType argument.
            this._currentTransition = CreateTransitionView(this.currentTransitionType);;
            if (this._currentTransition != null) {
                // The callback fires when UpperViewManager reports the show as done; when no view
                // is made, as for NoTransition, it fires at once.
                UpperViewManager.Show(this._currentTransition, UpperViewMode.Modal, UpperViewLayer.Transition, () => {
                    if (onFinishAnimation != null) onFinishAnimation();
                });
            }
            else {
                if (onFinishAnimation != null) onFinishAnimation();
            }
        }
        //
        #endregion


        // ----------------------------------------------------------------
        #region [コルーチン]
        //
        IEnumerator GotoSceneCoroutine(SceneType toScene, object sceneParam, TransitionType? transitionType)
        {
            // Kept until the old scene is unloaded, then moved into currentScene.
            this.nextScene = toScene;
            // The view type is chosen again unless a view shown by ShowTransitionViewOnly is still
            // on screen; an explicit transitionType wins over the default for the scene pair.
            if (this._isPreDoneShowTransition == false || this._currentTransition == null)
                this.currentTransitionType = (transitionType != null) ? transitionType.Value : this.GetDefaultTransitionType(this.currentScene, toScene);

            // タップブロック.
            if (this._tapBlocker == null) {
                // An empty GameObject shown modally on the Transition layer stops taps until
                // EnterSceneCoroutine removes it; an existing one from an interrupted transition
                // is reused.
                this._tapBlocker = new GameObject("Transition Tap Blocker");
                UpperViewManager.Show(this._tapBlocker, UpperViewMode.Modal, UpperViewLayer.Transition);
            }

            // シーン消失前イベントを発火する処理.
            var handlers = FindTransitionHandlers();
            // Skipped once when ShowTransitionViewOnly already ran this step; the flag is cleared
            // below so the next transition runs it again.
            if (this._isPreDoneOnDisappearScene == false) {
                SceneTransitionManager.onDisappearScene.Invoke();

                if ((handlers != null) && (handlers.Count() > 0)) {
                    var disapearSceneStreams = handlers.Select(handler => 
                        Observable.FromCoroutine(() => handler.OnDisappearScene())
                        .DoOnError(e => {
                            OnTransitionError(e, TransitionEventType.DisapperScene);
                            return;
                        }).CatchIgnore()
                    );
                    // The transition waits until every handler has finished disappearing; a
                    // failing handler is reported and does not block the rest.
                    yield return disapearSceneStreams.WhenAll().StartAsCoroutine();
                }
            }
            this._isPreDoneOnDisappearScene = false;

            // トランジションアニメーション終了待ち.
            if (this._currentTransition == null) {
                this._currentTransition = CreateTransitionView(this.currentTransitionType);
                if (this._currentTransition != null) {
                    bool finishShow = false;
                    // Waiting for the show callback makes sure the screen is covered before exit
                    // handlers run and scenes are unloaded.
                    UpperViewManager.Show(this._currentTransition, UpperViewMode.Modal, UpperViewLayer.Transition, () => finishShow = true);
                    yield return new WaitUntil(() => finishShow == true);
                }
            }
            

            // シーンに Exit を通知.
            SceneTransitionManager.onExitScene.Invoke();
            // Exit handlers run in parallel and are all awaited before the scene-exit cleanup
            // starts.
            if ((handlers != null) && (handlers.Count() > 0)) {
                var exitSceneStreams = handlers.Select(handler => 
                    Observable.FromCoroutine(() => handler.OnExitScene())
                    .DoOnError(e => {
                        OnTransitionError(e, TransitionEventType.ExitScene);
                        return;
                    }).CatchIgnore()
                );
                yield return exitSceneStreams.WhenAll().StartAsCoroutine();
            }


            // シーン終了処理.
            yield return this.OnExitScene(this.currentScene, toScene);

            // 現在のシーンを unload.
            var additiveScenes = this.GetAdditiveSceneTypeList(toScene);
            // Names of the extra scenes the target needs; those already loaded stay loaded through
            // the change.
            var additiveSceneNames = (additiveScenes != null) ? additiveScenes.Select(scene => scene.ToString()) : null;
            // Unloads every loaded scene except the current one and the extra scenes the target
            // still needs.
            yield return this.UnloadAdditiveScenes(additiveSceneNames);

            // Counted after the extra-scene unload, so only the current scene and any kept extra
            // scenes remain. E.g. current A with extra X loaded and the target also needing X
            // gives 2: A is unloaded and the target is loaded additively so X survives. A count of
            // 1 skips the unload, and a single-mode load replaces A.
            int sceneCount = SceneManager.sceneCount;
            if (sceneCount >= 2) {
                yield return SceneManager.UnloadSceneAsync(this.currentScene.ToString());
            }

            // 現在のシーン情報を更新.

            this.prevScene = this.currentScene;
            // nextScene was set at the start of this coroutine, so Value is present here.
            this.currentScene = this.nextScene.Value;
            this.nextScene = null;
            this.currentSceneParam = sceneParam;

            // 本シーンと付属のサブシーンを同時読み込み.
            yield return Observable.WhenAll(
                Observable.FromCoroutine(() => this.LoadCurrentScene(sceneCount)),
                Observable.FromCoroutine(() => this.LoadAdditiveScenes(additiveSceneNames))
            ).StartAsCoroutine();

            yield return this.OnEnterScene(this.prevScene, this.currentScene);

            yield return this.EnterSceneCoroutine();
        }


        /// <summary>
        /// The mode follows the count taken before unloading: additive when kept scenes must
        /// survive, single when the current scene was the only one.
        /// </summary>
        IEnumerator LoadCurrentScene(int sceneCount)
        {
            if (sceneCount >= 2) {
                yield return SceneManager.LoadSceneAsync(this.currentScene.ToString(), LoadSceneMode.Additive);
            }
            else {
                yield return SceneManager.LoadSceneAsync(this.currentScene.ToString());
            }
        }


        /// <summary>
        /// Names are gathered first and unloaded afterwards, because unloading while iterating
        /// would shift the indices used by GetSceneAt.
        /// </summary>
        IEnumerator UnloadAdditiveScenes(IEnumerable<string> additiveSceneNames)
        {
            List<string> unloadSceneNameList = null;
            int sceneCount = SceneManager.sceneCount;
            var currentSceneName = this.currentScene.ToString();
            for (int i = 0; i < sceneCount; ++i) {
                var sceneName = SceneManager.GetSceneAt(i).name;
                // The current scene is left for GotoSceneCoroutine to unload on its own.
                if (sceneName == currentSceneName) continue;
                // A null list means no extra scenes are wanted, so every scene other than the
                // current one is unloaded.
                if (additiveSceneNames == null || additiveSceneNames.Contains(sceneName) == false) {
                    if (unloadSceneNameList == null) unloadSceneNameList = new List<string>();
                    unloadSceneNameList.Add(sceneName);
                }
            }
            if (unloadSceneNameList == null) yield break;

            foreach (var unloadSceneName in unloadSceneNameList) {
                // Unloads run one after another, each awaited before the next.
                yield return SceneManager.UnloadSceneAsync(unloadSceneName);
            }
        }


        IEnumerator LoadAdditiveScenes(IEnumerable<string> additiveSceneNames)
        {
            // Only missing scenes are loaded; e.g. wanting [X, Y] with X already loaded loads just
            // Y.
            if (additiveSceneNames == null || additiveSceneNames.Count() == 0) yield break;
            // A copy is edited so that the caller's sequence is left as it was.
            var loadSceneNameList = new List<string>(additiveSceneNames);
            int sceneCount = SceneManager.sceneCount;
            for (int i = 0; i < sceneCount; ++i) {
                var sceneName = SceneManager.GetSceneAt(i).name;
                if (additiveSceneNames != null && additiveSceneNames.Contains(sceneName) == true) {
                    loadSceneNameList.Remove(sceneName);
                }
            }
            if (loadSceneNameList == null || loadSceneNameList.Count == 0) yield break;

            // A single scene is awaited directly; several are started together and awaited with
            // WhenAll.
            if (loadSceneNameList.Count == 1) {
                yield return SceneManager.LoadSceneAsync(loadSceneNameList[0], LoadSceneMode.Additive);
            }
            else {
                var asyncs = loadSceneNameList
                .Select(sceneName => SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive).AsObservable());
                yield return asyncs.WhenAll().StartAsCoroutine();
            }
        }




        /// <summary>
        /// Startup path: the active scene is already loaded, so nothing is unloaded, and only its
        /// extra scenes are loaded before the enter steps.
        /// </summary>
        IEnumerator StartUpSceneCoroutine()
        {
            // タップブロック.
            if (this._tapBlocker == null) {
                this._tapBlocker = new GameObject("Transition Tap Blocker");
                UpperViewManager.Show(this._tapBlocker, UpperViewMode.Modal, UpperViewLayer.Transition);
            }

            // トランジション表示.
            this.currentTransitionType = this.GetDefaultTransitionType(this.currentScene, this.currentScene);
            this._currentTransition = CreateTransitionView(this.currentTransitionType);
            if (this._currentTransition != null) {
                UpperViewManager.Show(this._currentTransition, UpperViewMode.Modal, UpperViewLayer.Transition, null, false);
            }


            // 本シーンと付属のサブシーンを同時読み込み.
            var additiveScenes = this.GetAdditiveSceneTypeList(this.currentScene);
            var additiveSceneNames = (additiveScenes != null) ? additiveScenes.Select(scene => scene.ToString()) : null;
            yield return this.LoadAdditiveScenes(additiveSceneNames);

            SceneTransitionManager.onStartUpScene.Invoke();

            // prevScene is null because no scene came before startup.
            yield return this.OnEnterScene(null, this.currentScene);

            yield return this.EnterSceneCoroutine();
        }


        /// <summary>
        /// Shared final stage of startup and of each transition: it removes the tap blocker, runs
        /// enter handlers, replays a deferred request or fires appear handlers, then hides the
        /// view.
        /// </summary>
        IEnumerator EnterSceneCoroutine()
        {
            // タップブロックを解除.
            if (this._tapBlocker != null) {
                UpperViewManager.HideAndDestroy(this._tapBlocker, null, false);
                this._tapBlocker = null;
            }

            // 遷移後コールバック.
            SceneTransitionManager.onEnterScene.Invoke();

            // The handler set is fetched once here and reused for the appear step, so both steps
            // reach the same components.
            var handlers = FindTransitionHandlers();
            if ((handlers != null) && (handlers.Count() > 0)) {
                // Requests that arrive while this flag is set are queued by ExecGotoScene; with no
                // handlers the flag is never set.
                this._isDuringOnEnterScene = true;
                var enterSceneStreams = handlers.Select(handler => 
                    Observable.FromCoroutine(() => handler.OnEnterScene())
                    .DoOnError(e => {
                        OnTransitionError(e, TransitionEventType.EnterScene);
                        return;
                    }).CatchIgnore()
                );
                yield return enterSceneStreams.WhenAll().StartAsCoroutine();
                // A handler's error is reported and its stream then completes, so the flag is
                // always cleared here.
                this._isDuringOnEnterScene = false;
            }

            // OnEnterScene の処理中に遷移が要求されていたら, そちらを即実行.
            if (this._waitingGotoSceneInfo != null) {
                // The flag is already cleared, so this starts the queued transition right away;
                // _currentTransition is still set, so the new transition reuses the view already
                // covering the screen, and the appear and hide steps here are skipped.
                this.ExecGotoScene(this._waitingGotoSceneInfo.toScene, this._waitingGotoSceneInfo.sceneParam, this._waitingGotoSceneInfo.transitionType);
                this._waitingGotoSceneInfo = null;
                yield break;
            }

            // 出現後イベントの発火.
            SceneTransitionManager.onAppearScene.Invoke();
            if ((handlers != null) && (handlers.Count() > 0)) {
                // Appear handlers are started without being awaited, so the transition view starts
                // hiding while they run.
                foreach (var handler in handlers) {
                    Observable.FromCoroutine(() => handler.OnAppearScene())
                    .DoOnError(e => {
                        OnTransitionError(e, TransitionEventType.AppearScene);
                        return;
                    })
                    .Subscribe();
                }
            }

            // トランジション非表示.
            if (this._currentTransition != null) {
                bool finishHide = false;
                // The reference is cleared before waiting, so a transition that starts during the
                // hide creates its own view.
                UpperViewManager.HideAndDestroy(this._currentTransition, () => finishHide = true);
                this._currentTransition = null;
                yield return new WaitUntil(() => finishHide == true);
            }
        }
        //
        #endregion

        // ----------------------------------------------------------------
        #region [プライベートメソッド]
        //
        /// <summary>
        /// シーン遷移上のハンドラーを取得する. シーン内のすべての ITransitionHandler の Component を対象にする.
        /// </summary>
        IEnumerable<ITransitionHandler> FindTransitionHandlers()
        {
            // The array is fetched once, and the returned query filters that same array each time
            // it is enumerated, so Count and Select see the same components; null means nothing
            // was found.
            var behaviours = FindObjectsOfType<Component>();
            if (behaviours == null || behaviours.Length == 0) return null;
            return behaviours
            .Where(comp => comp is ITransitionHandler)
            .Select(comp => (ITransitionHandler)comp);
        }


        /// <summary>
        /// The list holds up to 9 entries: the current scene plus 8 to go back to; the tenth add
        /// drops the oldest.
        /// </summary>
        uint maxHistoryCount
        {
            get {
                return 8;
            }
        }


        void AddHistory(TransitionHistory history)
        {
            _transitionHistoryList.AddLast(history);
            while (_transitionHistoryList.Count > this.maxHistoryCount + 1) {
                _transitionHistoryList.RemoveFirst();
            }
        }


        TransitionHistory PopLastHistory()
        {
            // An empty history gives null and is left unchanged.
            if (_transitionHistoryList.Count == 0) return null;

            // Only the last entry is removed; the new last one is returned but kept, since it
            // becomes the entry for the scene being returned to.
            _transitionHistoryList.RemoveLast();
            return _transitionHistoryList.LastOrDefault();
        }




        /// <summary>
        /// Cleanup before leaving a scene: popups are destroyed, a frame passes, then texture
        /// caches are cleared according to the current and next scenes, and unreferenced assets are
        /// released.
        /// </summary>
        IEnumerator OnExitScene(SceneType currentScene, SceneType nextScene)
        {
            // ポップアップ削除.
            UpperViewManager.DestroyLayerObjects(UpperViewLayer.Popup);

            Quaritro.ItemManager.ResetOnChangeCallback();

            // Lets a frame pass after the popup layer is cleared, before caches are cleared and
            // unused assets released.
            yield return null;

            // CardParts textures stay cached when the move goes into one of the listed card, deck,
            // quest or battle scenes or leaves one of the four listed scenes.
            if (nextScene != SceneType.AlbumCard && nextScene != SceneType.AwakeCardList && nextScene != SceneType.AwakeDetail
                && nextScene != SceneType.BattleDeckEdit && nextScene != SceneType.BattleDeckSelect && nextScene != SceneType.BattleResult
                && nextScene != SceneType.CardDiscard && nextScene != SceneType.CardList && nextScene != SceneType.CardTree
                && nextScene != SceneType.QuestDeckEdit && nextScene != SceneType.QuestDeckSelect && nextScene != SceneType.QuestMain
                && nextScene != SceneType.QuestResultExp && nextScene != SceneType.TreeCardList
                && currentScene != SceneType.BattleDeckSelect && currentScene != SceneType.GachaResult
                && currentScene != SceneType.PresentList && currentScene != SceneType.PresentHistory)
            {
                RALDATOR.ResourceLoader.TextureLoader.CardParts.ClearCacheAll();
            }

            if (currentScene != SceneType.PresentList && currentScene != SceneType.PresentHistory
                && currentScene != SceneType.StoryPrepare && currentScene != SceneType.BattleDeckSelect)
            {
                // Item textures stay cached when the move goes to GachaTop or Home while
                // is_tutorial is true.
                if (nextScene != SceneType.GachaTop || SingletonBehaviour<Quaritro.ContentsDataManager>.Instance.commonData.is_tutorial == false)
                {
                    if (nextScene != SceneType.Home || SingletonBehaviour<Quaritro.ContentsDataManager>.Instance.commonData.is_tutorial == false)
                    {
                        RALDATOR.ResourceLoader.TextureLoader.Item.ClearCacheAll();
                    }
                }
            }

            if (nextScene == SceneType.StoryPrepare)
            {
                RALDATOR.ResourceLoader.TextureLoader.CardThumb.ClearCacheAll();
            }

            // These caches are cleared on every scene exit.
            RALDATOR.ResourceLoader.TextureLoader.CharaThumb.ClearCacheAll();
            RALDATOR.ResourceLoader.TextureLoader.CharaFull.ClearCacheAll();
            RALDATOR.ResourceLoader.TextureLoader.CharaSD.ClearCacheAll();
            RALDATOR.ResourceLoader.TextureLoader.Title.ClearCacheAll();
            RALDATOR.ResourceLoader.TextureLoader.Quest.ClearCacheAll();

            // Default and CardFull caches are kept only when moving to QuestStageSelect,
            // QuestDeckSelect or BattleResult.
            if (nextScene != SceneType.QuestStageSelect && nextScene != SceneType.QuestDeckSelect && nextScene != SceneType.BattleResult)
            {
                RALDATOR.ResourceLoader.TextureLoader.Default.ClearCacheAll();
                RALDATOR.ResourceLoader.TextureLoader.CardFull.ClearCacheAll();
            }


            // Clearing caches first lets this release textures that only the caches still
            // referenced.
            Resources.UnloadUnusedAssets();
            GC.Collect();
            yield return null;
        }


        /// <summary>
        /// Runs on every scene entry, including startup, where prevScene is null, so a threshold a
        /// scene changed does not carry into the next one.
        /// </summary>
        IEnumerator OnEnterScene(SceneType? prevScene, SceneType currentScene)
        {
            // ドラッグ閾値を標準に戻す.
            EventSystemUtil.AdjustDragThreshold(0.05f);

            yield break;
        }


        /// <summary>
        /// Only the two Sample11 scenes get an extra scene: a one-element array holding the enum's
        /// zero value.
        /// </summary>
        AdditiveSceneType[] GetAdditiveSceneTypeList(SceneType scene)
        {
            if (scene == SceneType.Sample11_MultiScene_1 || scene == SceneType.Sample11_MultiScene_2) {
                return new AdditiveSceneType[1];
            }
            return null;
        }


        /// <summary>
        /// Names the handler step that failed in an error report.
        /// </summary>
        private enum TransitionEventType {
            EnterScene,
            AppearScene,
            DisapperScene,
            ExitScene,
        }


        /// <summary>
        /// シーン遷移処理中のエラーを報告する処理.
        /// </summary>
        void OnTransitionError(Exception exception, TransitionEventType eventType)
        {
            // E.g. an exit-step error is sent as "eventType:ExitScene, error:" followed by the
            // message, "@" and the stack trace.
            Quaritro.ErrorReportApi.SendClientErrorReport("eventType:" + eventType + ", error:" + exception.Message + "@" + exception.StackTrace);
        }


        /// <summary>
        /// Only a move into GachaPlay gets FadeBlack by default; prevScene plays no part.
        /// </summary>
        TransitionType GetDefaultTransitionType(SceneType prevScene, SceneType nextScene)
        {
            if (nextScene == SceneType.GachaPlay) return TransitionType.FadeBlack;

            return TransitionType.None;
        }

        
        GameObject CreateTransitionView(TransitionType type)
        {
            // The enum's zero value and NoTransition make no view, as does any type the switch
            // does not list.
            if (type == default(TransitionType) || type == TransitionType.NoTransition) return null;

            string assetName = null;
            switch (type) {
                case TransitionType.FastFade: {
                    assetName = "Prefabs/SceneTransition_FastFade";
                    break;
                }
                case TransitionType.FadeBlack:
                // BgChange uses the same prefab as FadeBlack.
                case TransitionType.BgChange: {
                    assetName = "Prefabs/SceneTransition_FadeBlack";
                    break;
                }
                case TransitionType.Tips: {
                    assetName = "Prefabs/SceneTransition_Tips";
                    break;
                }
                case TransitionType.FadeWhite: {
                    assetName = "Prefabs/SceneTransition_FadeWhite";
                    break;
                }
                default: return null;
            }

            // The path is relative to a Resources folder, loaded and instantiated by
            // GameObjectUtil.
            return GameObjectUtil.InstantiateFromResources(assetName);
        }
        //
        #endregion
    }
}
