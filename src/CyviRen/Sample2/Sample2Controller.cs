/*
 * Demonstrates four popup cases: two in-scene popups shown with UpperViewManager.Show, a prefab
 * popup created for each opening, and a chain of nested InfinitePopup copies. OnEnterScene wires
 * the buttons to the Show methods. OnExitScene clears the popup layer, so created popups do not
 * outlive the scene. The two in-scene cases differ only in which instance is shown and the message
 * set on it.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.UpperView;

namespace CyviRen.Sample2
{
    public class Sample2Controller : SceneControllerBase
    {
        [Header("Button")]
        [SerializeField] private UnityEngine.UI.Button _backButton = null;
        [SerializeField] private UnityEngine.UI.Button _showScenePopupButton = null;
        [SerializeField] private UnityEngine.UI.Button _showSlideInPopupButton = null;
        [SerializeField] private UnityEngine.UI.Button _showPrefabPopupButton = null;
        [SerializeField] private UnityEngine.UI.Button _showInfinitePopupButton = null;

        [Header("Popup")]
        [SerializeField] private InScenePopup _inScenePopup1 = null;
        [SerializeField] private InScenePopup _inScenePopup2 = null;
        [SerializeField] private PrefabPopup _prefabPopupPrototype = null;
        [SerializeField] private InfinitePopup _infinitePopupPrototype = null;

        public override IEnumerator OnEnterScene()
        {
            _backButton.onClick.AddListener(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.SampleTop);
            });

            _showScenePopupButton.onClick.AddListener(delegate
            {
                ShowScenePopup();
            });

            _showSlideInPopupButton.onClick.AddListener(delegate
            {
                ShowSlideInPopup();
            });

            _showPrefabPopupButton.onClick.AddListener(delegate
            {
                ShowPrefabPopup();
            });

            _showInfinitePopupButton.onClick.AddListener(delegate
            {
                ShowInfinitePopup();
            });

            yield break;
        }

        public override IEnumerator OnExitScene()
        {
            // Removes whatever is still on the Popup layer before the scene is left, including any
            // nested infinite popups that are still open.
            UpperViewManager.DestroyLayerObjects(UpperViewLayer.Popup);
            yield break;
        }

        private void ShowScenePopup()
        {
            // The object is only shown, not created, so text typed in it survives closing; only
            // the message is rewritten on each opening.
            UpperViewManager.Show(_inScenePopup1.gameObject);
            _inScenePopup1.SetMessage("シーン内に配置したポップアップです。\n" +
                "UpperViewManager.Show(object)で表示、\n" +
                "Hide(object)で非表示です。\n" +
                "オブジェクトは破棄されないので、再度開いた時に状態が保持されています。\n\n" +
                "テキストボックスに文字を入力し、閉じた後再度開いてみてください。");
        }

        private void ShowSlideInPopup()
        {
            // Same call as the first in-scene popup; the different entrance animation comes from
            // how this instance is set up, not from this code.
            UpperViewManager.Show(_inScenePopup2.gameObject);
            _inScenePopup2.SetMessage("ポップアップの出現アニメーションは\n" +
                "PopupBaseクラスのAnimationTypeを指定するだけで\n" +
                "簡単に切り替え可能です。\n\n" +
                "アニメーションのタイプを増やしたい場合は、\nPopupBaseクラスに実装を追加してください。");
        }

        private void ShowPrefabPopup()
        {
            // CreateAndShow returns the new instance, so the message is set on that copy and the
            // prototype is left untouched.
            var popup = UpperViewManager.CreateAndShow(_prefabPopupPrototype);
            popup.SetMessage("Prefabから生成したポップアップです。\n" +
                "UpperViewManager.CreateAndShow(prefab)で生成＆表示、\n" +
                "HideAndDestroy(preafab)で非表示＆破棄です。\n" +
                "オブジェクトが破棄されるため、再度開いた時に状態がリセットされます。\n\n" +
                "テキストボックスに文字を入力し、閉じた後再度開いてみてください。");
        }

        private void ShowInfinitePopup()
        {
            var popup = UpperViewManager.CreateAndShow(_infinitePopupPrototype);
            // Starts the chain at 1 and hands over the prototype so this popup can create the next
            // one, which receives count 2.
            popup.SetData(1, _infinitePopupPrototype);
        }
    }
}
