/*
 * Shows a navigation bar with a scene title, description, help button and back button. Before the
 * first scene loads, listeners are added to SceneTransitionManager. On entering a scene not listed
 * in IsShowScene, the bar is created if needed, filled by Initialize and activated; it is
 * deactivated when the next scene is a listed one. Title and description changes run as coroutines
 * that fade the old text out and the new text in. Hide and Show slide the bar up and back around
 * the position stored by the first Hide.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Common
{
	/// <summary>
	/// 画面遷移ボタンのためのクラスです。
	/// 画面のタイトルを与え呼ぶだけで表示が更新されます。
	/// 間違ってもRelease後に呼ばないように注意してください。
	/// </summary>
	public class NavigationController :
		SingletonMonoBehaviourWithCreator<NavigationController, NavigationController.Factory>, IBackKeyHandler
	{
		[SerializeField] Text	_descriptionText	= default;
		[SerializeField] Text	_titleText			= default;
		[SerializeField] Button	_helpButton			= default;
		[SerializeField] Button	_backButton			= default;
		[SerializeField] GameObject _charaName		= default;


	    /// <summary>
	    /// Kept so the device back key in OnClickBackKey runs the same action as the back button;
	    /// replaced on each SetBackButtonCallback.
	    /// </summary>
	    UnityEngine.Events.UnityAction _onClickBackKey;

		/// <summary>
		/// The position Show returns to and Initialize resets to; it is set only by the first Hide
		/// and holds Vector3.zero until then.
		/// </summary>
		Vector3 defaultPosition;
		bool hasDefaultPosition;

		/// <summary>
		/// Runs once before any scene loads, so the listeners exist before the first scene entry.
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		static void OnBeforeSceneLoad()
		{
			SceneTransitionManager.onEnterScene.AddListener(() =>
			{
				if (IsShowScene(SceneTransitionManager.currentScene))
				{
					CreateIfNeeded();
					Instance.Initialize();
					Instance.gameObject.SetActive(true);

					// When the navigation menu also exists in the upper view, the bar's transform
					// is reordered relative to the menu's transform after creation.
					if (SingletonMonoBehaviour<NaviMenuController>.Exists() &&
						UpperViewManager.ExistsInUpper(SingletonMonoBehaviourWithCreator<NaviMenuController, NaviMenuController.Factory>.Instance.gameObject))
					{
						SingletonMonoBehaviourWithCreator<NavigationController, NavigationController.Factory>
							.Instance.transform.MoveToBelowSibling(SingletonMonoBehaviourWithCreator<NaviMenuController, NaviMenuController.Factory>.Instance.transform);
					}
				}
			});

			SceneTransitionManager.onExitScene.AddListener(() =>
			{
				// Checks the next scene rather than the current one, so the bar stays active when
				// moving between two shown scenes.
				if (!IsShowScene(SceneTransitionManager.nextScene.Value))
				{
					SingletonMonoBehaviourWithCreator<NavigationController, NavigationController.Factory>.Instance.gameObject.SetActive(false);
				}
			});
		}

		/// <summary>
		/// Returns false for every listed scene type, which show no bar, and true for all others.
		/// </summary>
		private static bool IsShowScene(SceneType sceneType)
		{
			switch (sceneType)
			{
				case SceneType.StoryPrepare:
				case SceneType.GachaPlay:
				case SceneType.GachaResult:
				case SceneType.BattleResult:
				case SceneType.BattlePlay:
				case SceneType.Boot:
				case SceneType.Top:
				case SceneType.NameSetting:
				case SceneType.Home:
				case SceneType.EventBattlePlay:
				case SceneType.Maintenance:
				case SceneType.ForceUpdate:
				case SceneType.TowerEventBattlePlay:
				case SceneType.QuestResultExp:
				case SceneType.QuestMain:
				case SceneType.MilkHall:
				case SceneType.LoginBonus:
				case SceneType.EvolvePlay:
					return false;
				default:
					return true;
			}
		}

		/// <summary>
		/// Both calls activate the object and start coroutines that clear the texts to alpha 0.
		/// </summary>
		void Awake()
		{
			SetTitle(string.Empty);
			SetDescription(string.Empty);
		}

		void Initialize()
		{
			SceneType sceneType = SceneTransitionManager.currentScene;

			// Undoes a raised position left by Hide.
			transform.localPosition = defaultPosition;

			// タイトルの反映
			string title = SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_title_" + sceneType);
			// Text keys are built from the enum name, so for example GachaTop reads
			// "scene_title_GachaTop".
			SetTitle(title);

			// An empty title means the scene gets no description and no help button, and the else
			// branch clears both.
			if (!string.IsNullOrEmpty(title))
			{
				// 説明文の反映
				string description = SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_descriotion_" + sceneType);
				SetDescription(description);

				// ヘルプボタンの反映
				string hash = SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_help_id_" + sceneType);
				// A non-empty help id shows the help button; the callback captures the id and
				// sends it as the "hash" parameter to the help webview page.
				if (!string.IsNullOrEmpty(hash))
				{
					_helpButton.gameObject.SetActive(true);
					SetHelpButtonCallback(() =>
					{
						var url = "/webview/page/help";

						// ゲーム内のパラメータ用のKey-Value
						var parameters = new Dictionary<string, string>() { { "hash", hash } };
						WebviewPopupManager.Show(url, parameters, SingletonBehaviour<ExternalTextController>.Instance.GetText("how_to_play"));
					});
				}
				else
				{
					_helpButton.gameObject.SetActive(false);
				}
			}
			else
			{
				_helpButton.gameObject.SetActive(false);
				SetDescription(string.Empty);
			}
			// Each scene entry hides the character name and resets the back button to go back one
			// scene with a black fade, replacing any callback a previous scene set.
			_charaName.SetActive(false);
			SetBackButtonCallback(() =>
			{
				SceneTransitionManager.BackScene(TransitionType.FadeBlack);
			});
		}

		public void SetTitle(string title_)
		{
			// 設定されたら表示する
			gameObject.SetActive(true);
			// The object is activated first because Unity cannot start a coroutine on an inactive
			// GameObject.
			StartCoroutine(SetTitleImp(title_));
		}

		IEnumerator SetTitleImp(string title_)
		{
			// An empty title hides the title's parent and sets alpha to 0 at once, so the next
			// title fades in from transparent.
			if (string.IsNullOrEmpty(title_))
			{
				_titleText.transform.parent.gameObject.SetActive(false);
				Color color = _titleText.color;
				color.a = 0f;
				_titleText.color = color;
				_titleText.text = string.Empty;
			}
			else if (string.Compare(_titleText.text, title_) != 0)
			{
				// Runs only when the text changes. From "A" at alpha 1 to "B", it fades out over
				// 0.1s, swaps the text and fades in over 0.1s. The fade-out is skipped when alpha
				// is already near zero.
				_titleText.transform.parent.gameObject.SetActive(true);
				Color color = _titleText.color;
				if (color.a > 0.001f)
				{
					yield return _titleText.DOFade(0f, 0.1f).WaitForCompletion();
				}
				_titleText.text = title_;
				yield return _titleText.DOFade(1f, 0.1f).WaitForCompletion();
			}
		}

		public void SetDescription(string description_)
		{
			// 設定されたら表示する
			gameObject.SetActive(true);
			StartCoroutine(SetDescriptionImp(description_));
		}

		IEnumerator SetDescriptionImp(string description_)
		{
			if (string.IsNullOrEmpty(description_))
			{
				Color color = _descriptionText.color;
				color.a = 0f;
				_descriptionText.color = color;
				_descriptionText.gameObject.SetActive(false);
				_descriptionText.text = string.Empty;
			}
			else if (string.Compare(_descriptionText.text, description_) != 0)
			{
				// Showing a description hides the character name; SetCharaName does the reverse by
				// clearing the description.
				_charaName.SetActive(false);
				_descriptionText.gameObject.SetActive(true);
				Color color = _descriptionText.color;
				if (color.a > 0.001f)
				{
					yield return _descriptionText.DOFade(0f, 0.1f).WaitForCompletion();
				}
				_descriptionText.text = description_;
				yield return _descriptionText.DOFade(1f, 0.1f).WaitForCompletion();
			}
		}

		public void SetCharaName(string charaName_) {
			// Writes to the first Text found under the label.
			_charaName.GetComponentInChildren<Text>().text = charaName_;
			_charaName.SetActive(true);
			SetDescription(string.Empty);
		}
		
		public void SetBackButtonCallback(UnityEngine.Events.UnityAction backButtonCallback_)
		{
			// Removing all listeners first keeps exactly one back callback active.
			_backButton.onClick.RemoveAllListeners();
			_backButton.onClick.AddListener(backButtonCallback_);
			
			_onClickBackKey = backButtonCallback_;
		}

		public void SetHelpButtonCallback(UnityEngine.Events.UnityAction helpButtonCallback_)
		{
			// Same replacement rule as the back button, so only the latest help action runs.
			_helpButton.onClick.RemoveAllListeners();
			_helpButton.onClick.AddListener(helpButtonCallback_);
		}

		/// <summary>
		/// ナビゲーションを隠します.
		/// </summary>
		public void Hide()
		{
			// Stores the current position as the one Show returns to, only on the first call, so
			// a raised or moving position is never stored.
			if (!hasDefaultPosition)
			{
				defaultPosition = transform.localPosition;
				hasDefaultPosition = true;
			}
			// Killing the running tween stops Show and Hide from fighting. The bar rises 100 units
			// above the stored y over 0.2s.
			transform.DOKill();
			transform.DOLocalMoveY(defaultPosition.y + 100f, 0.2f);
		}
		
		/// <summary>
		/// ナビゲーションを表示します.
		/// </summary>
		public void Show()
		{
			transform.DOKill();
			// Slides back to the y stored by the first Hide.
			transform.DOLocalMoveY(defaultPosition.y, 0.2f);
		}
		
		public void OnClickBackKey()
		{
			// The back key acts only while the back button is visible in the hierarchy and a
			// callback has been set.
			if (_backButton.gameObject.activeInHierarchy && _onClickBackKey != null)
			{
				_onClickBackKey.Invoke();
			}
		}

		public class Factory : IGameObjectFactory
		{
			public GameObject CreateGameObject()
			{
				// Used by CreateIfNeeded to build the bar as a modeless upper view on the global
				// menu layer.
				return UpperViewManager.CreateAndShow("Prefabs/Common/Navigation", UpperViewMode.Modeless, UpperViewLayer.GlobalMenu);
			}
		}
	}
}
