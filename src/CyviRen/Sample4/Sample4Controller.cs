/*
 * Loading overlay demo. ShowLoadingViewCoroutine shows the default loading view, waits a fixed
 * time, then hides it. Entering and leaving the scene each yield on a 3 second display. The button
 * plays an alert first and then a 1.5 second display.
 */
using System.Collections;
using UnityEngine;
using RALDATOR.UpperView;

namespace CyviRen.Sample4
{
    public class Sample4Controller : SceneControllerBase
    {
        [SerializeField] private UnityEngine.UI.Button _backButton = null;
        [SerializeField] private UnityEngine.UI.Button _showLoadingButton = null;

        public override IEnumerator OnEnterScene()
        {
            _backButton.onClick.AddListener(delegate
            {
                SceneTransitionManager.GotoScene(SceneType.SampleTop);
            });

            _showLoadingButton.onClick.AddListener(delegate
            {
                // A button listener cannot yield, so the sequence runs as its own coroutine and
                // the click handler returns at once.
                StartCoroutine(ShowAlertAndLoadingView());
            });

            // いきなりロードを見せたい場合のイメージ
            yield return ShowLoadingViewCoroutine(3f);
        }

        public override IEnumerator OnExitScene()
        {
            // ロードを跨いで見せたい場合のイメージ
            yield return ShowLoadingViewCoroutine(3f);
        }

        private IEnumerator ShowAlertAndLoadingView()
        {
            // アラートを表示後、ローディングを表示
            yield return AlertManager.ShowConfirmAlertAndWait(
                null, "LoadingViewManager.Showでローディングを表示、\n" +
                "LoadingViewManager.Hideで非表示です。\n\n" +
                "ローディング表示中はアラート以外のタップが無効になります。\n" +
                "変更したい場合、LoadingViewManager.GetUpperViewMode" +
                "メソッドを\n編集して下さい。");

            // Runs only after the alert's button is pressed, because the wait above must finish
            // first.
            yield return ShowLoadingViewCoroutine(1.5f);
        }

        private IEnumerator ShowLoadingViewCoroutine(float waitTime)
        {
            LoadingViewManager.Show(LoadingType.Default);
            yield return new WaitForSeconds(waitTime);
            // Hide uses the same LoadingType as Show, so the two calls pair up.
            LoadingViewManager.Hide(LoadingType.Default);
        }
    }
}
