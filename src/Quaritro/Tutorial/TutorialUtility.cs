/*
 * Tutorial helpers driven from coroutines. The character texture helpers build a path from the
 * enum name, register it for download and load it from there. ShowMessageAndWait attaches those
 * textures to message infos and shows them through TutorialManager. Step state is read from
 * ContentsDataManager.Instance.commonData. RequestTutorialStep sends the current step to
 * TutorialStepApi and reports success, and ForceFinishTutoral and ProgressTutoralStep repeat it,
 * re-reading the step after each call. WaitForButtonClick focuses, points at and lifts a button
 * until its first click.
 */
using System.Collections.Generic;
using Quaritro.UI;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Tutorial
{
	public class TutorialUtility : MonoBehaviour
	{
		/// <summary>
		/// {0} is filled with the enum value's name via ToString, so loading uses the same path
		/// that download registration used.
		/// </summary>
		private static readonly string FORMAT = "tutorial/chara/tutorial_chara_{0}.png";

		public static void RegisterDownloadTutorialChara(params TutorialChara[] charas)
		{
			foreach (var c in charas)
			{
				RALDATOR.ResourceLoader.TextureLoader.Default.RegisterDownloadInfo(string.Format(FORMAT, c.ToString()), RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);
			}
		}

		public static Dictionary<TutorialChara, Texture2D> LoadTutorialChara(params TutorialChara[] charas)
		{
			var ret = new Dictionary<TutorialChara, Texture2D>();

			foreach (var c in charas)
			{
				// Duplicate characters in the arguments are loaded only once.
				if (!ret.ContainsKey(c))
				{
					ret.Add(c, RALDATOR.ResourceLoader.TextureLoader.Default.Load(string.Format(FORMAT, c.ToString())));

				}
			}

			return ret;
		}

		public static Dictionary<TutorialChara, Texture2D> LoadTutorialChara(params TutorialMessageInfo[] infos)
		{
			var ret = new Dictionary<TutorialChara, Texture2D>();

			foreach (var info in infos)
			{
				// Infos whose character is none are skipped, so they get no dictionary entry.
				if (info._chara != TutorialChara.none && !ret.ContainsKey(info._chara))
				{
					ret.Add(info._chara, RALDATOR.ResourceLoader.TextureLoader.Default.Load(string.Format(FORMAT, info._chara.ToString())));
				}
			}

			return ret;
		}


		public static System.Collections.IEnumerator ShowMessageAndWait(params TutorialMessageInfo[] infos)
		{
			// チュートリアルキャラのテクスチャを読み込み.
			var charaImages = LoadTutorialChara(infos);

			foreach (var info in infos)
			{
				if (info._chara != TutorialChara.none)
				{
					// The texture is copied into the info and _chara cleared, so TutorialManager
					// receives only the image, and a second call with the same infos leaves that
					// image as is.
					info.charaImage = charaImages[info._chara];
					info._chara = TutorialChara.none;
				}
			}

			yield return TutorialManager.ShowMessageAndWait(infos);

			yield return TutorialManager.HideMessageAndWait();

			// A fixed half-second pause follows hiding before the coroutine completes.
			yield return new WaitForSeconds(0.5f);
		}

		public static bool IsTutorial(TutorialStep step_)
		{
			if (!ContentsDataManager.Instance.commonData.is_tutorial) return false;
			// The stored int step must equal the enum value exactly; outside the tutorial this is
			// always false.
			if (ContentsDataManager.Instance.commonData.tutorial.step == (int)step_) return true;

			return false;
		}

		public static bool IsTutorialCardTree()
		{
			if (IsTutorial(TutorialStep.CardTree1)) return true;
			if (IsTutorial(TutorialStep.CardTree2)) return true;

			return false;
		}

		public static System.Collections.IEnumerator ForceFinishTutoral(System.Action callback_ = null)
		{

			if (!ContentsDataManager.Instance.commonData.is_tutorial)
				yield break;
			
			// Each pass requests one step; the loop ends once is_tutorial reads false, or a request
			// fails, which ends the coroutine without the callback.
			bool succeeded = true;
			while (ContentsDataManager.Instance.commonData.is_tutorial)
			{
				yield return RequestTutorialStep(suc => succeeded = suc);
				if (!succeeded)
					yield break;
			}

			if (callback_ != null)
				callback_();
		}

		public static System.Collections.IEnumerator ProgressTutoralStep(TutorialStep targetStep_)
		{

			if (!ContentsDataManager.Instance.commonData.is_tutorial)
				yield break;
			
			// A target of Finished means run the tutorial to its end.
			if (targetStep_ == TutorialStep.Finished)
				yield return ForceFinishTutoral();
			else
			{
				TutorialStep step = (TutorialStep)ContentsDataManager.Instance.commonData.tutorial.step;
				bool succeeded = true;
				// Relies on enum ordering: requests repeat while the step is numerically below the
				// target, so a step already at or past it sends nothing, and a failed request
				// stops short of the target.
				while (step < targetStep_)
				{
					yield return RequestTutorialStep(suc => succeeded = suc);
					if (!succeeded)
						yield break;
					step = (TutorialStep)ContentsDataManager.Instance.commonData.tutorial.step;
				}
			}
		}


		public static System.Collections.IEnumerator RequestTutorialStep(System.Action<bool> callback_ = null)
		{
			var step = (TutorialStep)ContentsDataManager.Instance.commonData.tutorial.step;

			bool succeeded = false;
			// The step sent is the one read before the request; only the success flag is kept and
			// the result DTO is ignored.
			yield return (new TutorialStepApi((int)step).ConnectAndWait((bool suc, BaseDto result) =>
			{
				succeeded = suc;
			}));

			if (callback_ != null)
				callback_(succeeded);

			if (!succeeded)
			{
				yield break;
			}
		}


		public static System.Collections.IEnumerator WaitForButtonClick(Button button, TutorialFocusShape focusShape = TutorialFocusShape.Rectangle, TutorialArrowDirection arrowDir = TutorialArrowDirection.Right, bool noFocus = false, bool noArrow = false)
		{
			// This margin pads the button size for both the focus area and the arrow offset.
			Vector2 focusMarginSize = new Vector2(40, 20);
			
			RectTransform rect = button.GetComponent<RectTransform>();
			Vector2 pos = TransformUtil.GetRelativePositionFromCanvas(button.transform);
			// With sizeDelta 200x80 and pivot (0,0) this adds (100,40); with pivot (0.5,0.5) pos
			// is unchanged.
			pos -= new Vector2(rect.sizeDelta.x * (rect.pivot.x - 0.5f), rect.sizeDelta.y * (rect.pivot.y - 0.5f));	// ボタン座標の左下点に変換
			
			Vector2 size = rect.sizeDelta + focusMarginSize;
			
			if(!noFocus)
				TutorialManager.ShowFocus(pos, size, focusShape);

			Vector2 dir = arrowDir.ToVector2();
			// The arrow sits half the padded size against its direction: Right (1,0) with size
			// 240x100 gives pos - (120,0).
			Vector2 arrowPos = pos - 0.5f * new Vector2(dir.x * size.x, dir.y * size.y);	// ボタンの矢印表示場所を計算
			
			if(!noArrow)
				TutorialManager.ShowArrow(arrowPos, arrowDir);
			
			// After the click, focus and arrow are hidden even when noFocus or noArrow kept them
			// from showing.
			TutorialManager.LiftUpObject(button.gameObject);

			// First() ends the wait on the first click only.
			yield return (button.OnClickAsObservable().First().ToYieldInstruction());
			
			TutorialManager.HideFocus();
			TutorialManager.HideArrow();
			
			TutorialManager.LiftDownObject(button.gameObject);
		}
	}

	public static class TutorialArrowDirectionExtension
	{
		private static Dictionary<TutorialArrowDirection, Vector2> dic = new Dictionary<TutorialArrowDirection, Vector2>
		{
			{TutorialArrowDirection.Left, Vector2.left },
			{TutorialArrowDirection.Right, Vector2.right },
			{TutorialArrowDirection.Down, Vector2.down },
			{TutorialArrowDirection.Up, Vector2.up },
		};

		public static Vector2 ToVector2(this TutorialArrowDirection dir)
		{
			// A direction missing from dic maps to zero, which puts the arrow at pos itself.
			return dic.ContainsKey(dir) ? dic[dir] : Vector2.zero;
		}
	}
}
