/*
 * Static facade for tutorials. The first StartTutorial builds a focus view, an empty lift-up
 * holder, an arrow view and a message view, all inactive, under a container that survives scene
 * loads. It then shows the focus and lift-up views as modeless views on the Tutorial layer. Until
 * EndTutorialAndWait finishes, the other calls drive these views and show any needed view that is
 * hidden; without a running tutorial they log an error and do nothing. LiftUpObject moves a target
 * under the lift-up holder and records how to put it back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALDATOR.UI;

namespace RALDATOR.UpperView {
	// チュートリアル管理
    public static class TutorialManager {
        static GameObject container;

        static bool _isRunning;
        public static bool isRunning {get { return _isRunning; }}


        static List<LiftUpInfo> liftUpInfoList; // チュートリアル用に最前面に持ち上げられたオブジェクトのリスト
        static TutorialFocusView focusView;    // チュートリアルで、特定位置に注目させるための背景
        static GameObject        liftUpView;      // チュートリアルで、持ち上げたオブジェクトを配置する場所
        static TutorialArrowView arrowView;            // チュートリアルで、ボタンの解説等の時に矢印を表示するための常置表示
        static TutorialMessageView  messageView;
        static GameObject[] upperObjects;

        static void InitIfNeeded() {
            // The container also marks the views as built; DestroyAll nulls it, so the next
            // StartTutorial rebuilds every view.
            if (container != null) return;

            _isRunning = false;

		    container = new GameObject();
		    container.name = "TutorialContainer";
            GameObject.DontDestroyOnLoad(container);

            focusView = GameObjectUtil.InstantiateFromResources<TutorialFocusView>("Prefabs/TutorialFocus", container.transform);
            liftUpView = new GameObject("LiftUpContainer");
            liftUpView.transform.SetParent(container.transform, false);
            arrowView = GameObjectUtil.InstantiateFromResources<TutorialArrowView>("Prefabs/TutorialArrow", container.transform);
            messageView = GameObjectUtil.InstantiateFromResources<TutorialMessageView>("Prefabs/TutorialMessage", container.transform);

            // The four views that DestroyAll and EndTutorialAndWait handle together.
            upperObjects = new GameObject[] {
                focusView.gameObject, liftUpView, arrowView.gameObject, messageView.gameObject
            };

            foreach (var obj in upperObjects) {
                obj.SetActive(false);
            }

            liftUpInfoList = new List<LiftUpInfo>();
        }

        public static void DestroyAll() {
            // Nothing to destroy if the views were never built.
            if (upperObjects == null) return;
            foreach (var obj in upperObjects) {
                if (UpperViewManager.ExistsInUpper(obj)) {
                    UpperViewManager.Hide(obj, null, false);
                }
                // Views that are still shown are hidden through UpperViewManager before each one
                // is destroyed.
                GameObjectUtil.SafeDestroyObject(obj);
            }

            GameObjectUtil.SafeDestroyObject(container);
            container = null;
            _isRunning = false;
        }

        // チュートリアルを開始できるようにする
	    public static void StartTutorial() {
            InitIfNeeded();
            // Set before the views are shown; calling again while running only shows the focus or
            // lift-up view if it is hidden.
            _isRunning = true;
            if (!UpperViewManager.ExistsInUpper(focusView.gameObject)) {
                UpperViewManager.Show(focusView.gameObject, UpperViewMode.Modeless, UpperViewLayer.Tutorial);
            }
            if (!UpperViewManager.ExistsInUpper(liftUpView)) {
                UpperViewManager.Show(liftUpView, UpperViewMode.Modeless, UpperViewLayer.Tutorial);
            }
	    }

        /// <summary>
        /// Guard for every public operation except StartTutorial, DestroyAll and isRunning.
        /// </summary>
        static bool CheckRunning() {
            if (!isRunning) {
                Debug.LogError("Call TutorialManager.StartTutorial() first!");
                return false;
            }
            return true;
        }

	    public static IEnumerator EndTutorialAndWait() {
            if (!CheckRunning()) yield break;

            // ビューとして管理された子を直接親オブジェクトへ設定し、
            // 親が持つべき子へ変えておく
            LiftDownAllObject();

            // Counts views still hiding; each Hide callback decrements it, and the first wait
            // lasts until all have called back. With no view shown it stays at 0 and the wait ends
            // at once.
            int finishHideCountRest = 0;
            foreach (var obj in upperObjects) {
                if(UpperViewManager.ExistsInUpper(obj)) {
                    finishHideCountRest += 1;
                    UpperViewManager.Hide(obj, () => { --finishHideCountRest; });
                }
            }

            yield return new WaitWhile(() => finishHideCountRest > 0);
            // Then waits until each view's transform is parented under the container again.
            yield return new WaitWhile(() => upperObjects.Any(obj => obj.transform.parent != container.transform));

            // Cleared last, which is why the LiftDownAllObject call above still passes
            // CheckRunning.
            _isRunning = false;
        }

        // 背景オーバーレイを表示する
        public static void ShowOverlay() {
            if (!CheckRunning()) return;
            focusView.SetOverlay();
        }

        // 背景オーバーレイを削除
        public static void HideOverlay() {
            if (!CheckRunning()) return;
            focusView.RemoveOverlay();
        }

        // 指定した座標に指定したサイズで穴を開ける
        public static void ShowFocus(Vector2 targetPosition, Vector2 size, TutorialFocusShape shape, bool immediate = false) {
            if (!CheckRunning()) return;
            // Unlike ShowOverlay, this also brings the focus view back if it was hidden.
            if (!UpperViewManager.ExistsInUpper(focusView.gameObject)) {
                UpperViewManager.Show(focusView.gameObject, UpperViewMode.Modeless, UpperViewLayer.Tutorial);
            }
            focusView.SetFocus(targetPosition, size, shape, immediate);
        }

        // 指定した座標に開けていた穴を閉じる
        public static void HideFocus(bool immediate = false) {
            if (!CheckRunning()) return;
            focusView.RemoveFocus(immediate);
        }

        public static void HideFocusAndOverlay(bool immediate = false) {
            if (!CheckRunning()) return;
            focusView.RemoveFocusAndOverlay(immediate);
        }

        // 特定の領域へタップを行うことを許可する
        public static void SetTapEnabledRect(Rect tapEnabledRect) {
            if (!CheckRunning()) return;
            focusView.SetTapEnabledRect(tapEnabledRect);
        }

        // 特定の領域へのタップの許可を解除する
        public static void ClearTapEnabledRect() {
            if (!CheckRunning()) return;
            focusView.ClearTapEnabledRect();
        }

        // チュートリアル用メッセージビューの表示を行う
        public static void ShowMessage(TutorialMessageInfo info) {
            if (!CheckRunning()) return;
            if (!UpperViewManager.ExistsInUpper(messageView.gameObject)) {
                UpperViewManager.Show(messageView.gameObject, UpperViewMode.Modeless, UpperViewLayer.Tutorial);
            }
            messageView.ShowMessage(info);
        }

        public static IEnumerator ShowMessageAndWait(params TutorialMessageInfo[] infos) {
            if (!CheckRunning()) yield break;
            if (!UpperViewManager.ExistsInUpper(messageView.gameObject)) {
                UpperViewManager.Show(messageView.gameObject, UpperViewMode.Modeless, UpperViewLayer.Tutorial);
            }
            // Yields the message view's coroutine, so the caller resumes only when that coroutine
            // ends.
            yield return messageView.ShowMessageAndWait(infos);
        }

        // チュートリアルのメッセージビューを非表示にする
        public static void HideMessage() {
            if (!CheckRunning()) return;
            if (UpperViewManager.ExistsInUpper(messageView.gameObject)) {
                UpperViewManager.Hide(messageView.gameObject, null, true);
            }
        }

        public static IEnumerator HideMessageAndWait() {
            if (!CheckRunning()) yield break;

            // Starts true when the view is not shown, so the loop below ends at once; otherwise
            // the Hide callback sets it.
            var finished = !UpperViewManager.ExistsInUpper(messageView.gameObject);

            if (UpperViewManager.ExistsInUpper(messageView.gameObject)) {
                UpperViewManager.Hide(messageView.gameObject, () => finished = true, true);
            }

            while (!finished) yield return null;
        }

        // チュートリアルのための矢印を表示する
        public static void ShowArrow(Vector2 targetPosition, TutorialArrowDirection direction) {
            if (!CheckRunning()) return;
            if (!UpperViewManager.ExistsInUpper(arrowView.gameObject)) {
                UpperViewManager.Show(arrowView.gameObject, UpperViewMode.Modeless, UpperViewLayer.Tutorial);
            }
            arrowView.ShowArrow(targetPosition, direction);
        }

        // 矢印を非表示で
        public static void HideArrow() {
            if (!CheckRunning()) return;
            if (UpperViewManager.ExistsInUpper(arrowView.gameObject)) {
                UpperViewManager.Hide(arrowView.gameObject, null, true);
            }
        }

        // チュートリアル対象のオブジェクトをチュートリアル表示用のビューへ持ち上げて描画する
        public static void LiftUpObject(GameObject target, bool placeDummy = false, bool worldPositionStays = true) {
            if (!CheckRunning()) return;
            // The clone is made before the target moves, so it stands in the target's place under
            // the old parent while the real object is lifted.
            var duplicated = placeDummy ? GameObject.Instantiate(target) : null;

            // ダミーは透明にしておく（オブジェクトにアタッチされているボタン等が反応しないように）
            if (duplicated != null) {
                var graphics = duplicated.GetComponentsInChildren<UnityEngine.UI.Graphic>();

                if (graphics != null && graphics.Length > 0) {
                    foreach (var g in graphics) {
                        g.SetAlpha(0.0f);
                    }
                }
            }

            if (duplicated != null) {
                duplicated.transform.SetParent(target.transform.parent, false);
                duplicated.transform.MoveToAboveSibling(target.transform);
            }

            var info = new LiftUpInfo() {
                target  = target,
                prevParent = target.transform.parent,
                prevSiblingIndex = target.transform.GetSiblingIndex(),
                duplicatedTarget = duplicated,
                worldPositionStays = worldPositionStays
            };

            liftUpInfoList.Add(info);

            // レイヤー順はリストの後に追加されたものが優先的に表示
            // リストに格納したオブジェクトは_liftUpViewの子として描画
            target.transform.SetParent(liftUpView.transform, worldPositionStays);
        }

        // リストに入っている指定レイヤーに移動させたオブジェクトをもとに戻す
        public static void LiftDownObject(GameObject target) {
            if (!CheckRunning()) return;
            // Only the first record for this target is restored and removed; a target not in the
            // list is ignored.
            var info = liftUpInfoList.Find(i => i.target == target);
            if (info != null) {
                LiftDownObject_inner(info);
                liftUpInfoList.Remove(info);
            }
        }

        // リストに入っているレイヤーを変更したオブジェクトをすべて戻す
        public static void LiftDownAllObject() {
            if (!CheckRunning()) return;
            foreach (var info in liftUpInfoList) {
                LiftDownObject_inner(info);
            }

            // Cleared after the loop, because removing entries inside the foreach would invalidate
            // its enumerator.
            liftUpInfoList.Clear();
        }

        static void LiftDownObject_inner(LiftUpInfo info) {
            // Unity's == also treats destroyed objects as null, so a destroyed target or former
            // parent ends the restore here.
            if (info.target == null || info.prevParent == null) return;
            info.target.transform.SetParent(info.prevParent, info.worldPositionStays);
            // Set after reparenting, because SetParent places the object last among its new
            // siblings.
            info.target.transform.SetSiblingIndex(info.prevSiblingIndex);
            // DestroyImmediate removes the duplicate this frame instead of at the end of the
            // frame.
            if (info.duplicatedTarget != null) GameObject.DestroyImmediate(info.duplicatedTarget);
        }

        /// <summary>
        /// Record of one lifted object: the object itself, where it came from, and its invisible
        /// duplicate if one was placed.
        /// </summary>
        class LiftUpInfo {
            public GameObject target;
            public Transform  prevParent;
            public int        prevSiblingIndex;
            public GameObject duplicatedTarget;
            public bool worldPositionStays; // 親を変えてもワールド座標を維持するかどうかを任意で変えるため
        }
	}
}
