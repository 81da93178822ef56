/*
 * Demonstrates toast notifications. Entering the scene wires the back button, appearing plays a
 * timed sequence of center and header toasts, and exiting removes them with
 * ToastManager.DestroyAll.
 */
using System.Collections;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;

namespace CyviRen.Sample6
{
	public class Sample6Controller : SceneControllerBase
	{
		[SerializeField] private Button _backButton;

		public override IEnumerator OnEnterScene()
		{
			_backButton.onClick.AddListener(() =>
			{
				SceneTransitionManager.GotoScene(SceneType.SampleTop);
			});
			yield break;
		}

		public override IEnumerator OnAppearScene()
		{
			yield return new WaitForSeconds(1);

			ToastManager.ShowMessage(new ToastInfo("ToastManagerで、トースト通知を表示できます"), ToastType.Center);
			yield return new WaitForSeconds(5);

			ToastManager.ShowMessage(new ToastInfo("フレンドを追加しました！"), ToastType.Center);
			yield return new WaitForSeconds(1.5f);
			ToastManager.ShowMessage(new ToastInfo("というような、ユーザ操作に対する応答を表すのに最適です"), ToastType.Center);
			yield return new WaitForSeconds(5);

			// These two center toasts are issued in the same frame, with no wait between them.
			ToastManager.ShowMessage(new ToastInfo("メッセージを出している間も、背景のUIが操作可能なので"), ToastType.Center);
			ToastManager.ShowMessage(new ToastInfo("ポップアップでメッセージを出すよりも操作性が高いです"), ToastType.Center);
			yield return new WaitForSeconds(3);

			// Both header toasts are issued back to back, leaving their ordering to ToastManager.
			ToastManager.ShowMessage(new ToastInfo("プッシュ通知風に、画面上に表示させることもできます"), ToastType.Header);
			ToastManager.ShowMessage(new ToastInfo("こちらはメッセージをスタックし、順番に表示します"), ToastType.Header);
		}
		
		public override IEnumerator OnExitScene()
		{
			// This clears toasts on exit, since the timed sequence in OnAppearScene may still have
			// some showing.
			ToastManager.DestroyAll();
			
			yield break;
		}
	}
}
