/*
 * Drives a slide-out navigation menu whose buttons change scenes. After the first scene load,
 * listeners create the menu on entering scenes not listed in IsShowScene, close it when a scene
 * disappears, and destroy it when the next scene is listed. Open and Close play a DOTween sequence
 * that moves the milk hall, revival event and menu buttons, and they play the inspector
 * DOTweenAnimation forward or backward. That animation's callbacks swap the open and close buttons
 * and toggle the mask. _isOpen blocks repeated opens or closes, and _isActiveBanner, set by
 * SetBannerInfo, decides whether the banner animates with the menu.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using RALDATOR;

namespace Quaritro
{
	public class NaviMenuController : SingletonMonoBehaviourWithCreator<NaviMenuController, NaviMenuController.Factory>
	{
	    [SerializeField] public Button OpenButton;
	    [SerializeField] private Button CloseButton;
	    [SerializeField] private Button QuestButton;
	    [SerializeField] private Button CardButton;
	    [SerializeField] private Button GachaButton;
	    [SerializeField] private Button StoryButton;
	    [SerializeField] public Button HomeButton;
	    [SerializeField] public Button ShopButton;
	    [SerializeField] private Button MilkHallButton;
	    [SerializeField] private DOTweenAnimation TweenAnimation;
	    [SerializeField] private GameObject Mask;
	    [SerializeField] private Button Bg_button;
	    [SerializeField] private Button _menuButton;
	    [SerializeField] private Common.RevivalEventButtonController _revivalEventButton;
	    [SerializeField] NaviMenuBannerController _bannerController;

	    private bool _isOpen;
	    private bool _isActiveBanner;

	    /// <summary>
	    /// Unlike the navigation bar, which is only deactivated, the menu is destroyed on leaving
	    /// for a listed scene.
	    /// </summary>
	    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
		static void OnAfterSceneLoad()
		{
            SceneTransitionManager.onEnterScene.AddListener(() =>
            {
                if (IsShowScene(SceneTransitionManager.currentScene))
                {
                    CreateIfNeeded();
                }
            });

            // Closing on disappear means a menu that carries into the next shown scene starts
            // closed.
            SceneTransitionManager.onDisappearScene.AddListener(() =>
            {
                if (Exists())
                {
                    Instance.Close();
                }
            });

            SceneTransitionManager.onExitScene.AddListener(() =>
            {
                if (!IsShowScene(SceneTransitionManager.nextScene.Value))
                {
                    DestroyIfExists();
                }
            });
        }

        /// <summary>
        /// This list differs from NavigationController's: FavoriteDeckZoom hides only the menu,
        /// while GachaResult and MilkHall hide only the bar.
        /// </summary>
        private static bool IsShowScene(SceneType sceneType)
        {
            switch (sceneType)
            {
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
                case SceneType.StoryPrepare:
                case SceneType.GachaPlay:
                case SceneType.BattleResult:
                case SceneType.BattlePlay:
				case SceneType.FavoriteDeckZoom:
				case SceneType.LoginBonus:
			case SceneType.EvolvePlay:

					return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Set true by Open and cleared in Open's completion callback; Close does not change it.
        /// </summary>
        public bool IsAnimating { get; private set; }

	    void Open()
	    {
		    // The guard stops repeated open clicks from restarting the animations.
		    if (_isOpen)
			    return;
	        _isOpen = true;
	        // The banner plays only when the last SetBannerInfo call received entries.
	        if (_isActiveBanner)
	        {
	            _bannerController.PlayAppear();
	        }
            Mask.SetActive(true);

		    // OnStart refreshes the revival button animation and the banner from current player
		    // data on every open. Over 0.3s the buttons move to milk hall y 365, revival x -575
		    // and menu y 287. On completion, the milk hall's child animation restarts.
		    DOTween.Sequence().OnStart(() =>
			    {
				    _revivalEventButton.PlayAnimation();
				    if (ContentsDataManager.Instance.playerData != null)
				    {
					    SetBannerInfo(ContentsDataManager.Instance.playerData.navi_menu_banner_info);
				    }
			    })
			    .Append(MilkHallButton.transform.DOLocalMoveY(365f, 0.3f)
				    .SetEase(Ease.OutCirc))
			    .Join(_revivalEventButton.transform.DOLocalMoveX(-575f, 0.3f)
				    .SetEase(Ease.InCirc))
			    .Join(_menuButton.transform.DOLocalMoveY(287f, 0.3f)
				    .SetEase(Ease.OutCirc))
			    .OnComplete(() =>
			    {
				    (MilkHallButton.GetComponentInChildren<DOTweenAnimation>()).DORestart();
			    }).Restart();

		    // Clearing listeners first leaves exactly one completion handler per Open.
		    TweenAnimation.onComplete.RemoveAllListeners();
	        TweenAnimation.onComplete.AddListener(() =>
	        {
	            OpenButton.gameObject.SetActive(false);
	            CloseButton.gameObject.SetActive(true);
	            IsAnimating = false;
	        });
	        TweenAnimation.DOPlayForward();
	        IsAnimating = true;
	    }


	    void Close()
	    {
		    if (!_isOpen)
			    return;
	        _isOpen = false;

            // Retracts the buttons to milk hall y 570, revival x -800 and menu y 460 over 0.3s,
            // the targets Open moves them away from.
            DOTween.Sequence()
                .Append(MilkHallButton.transform.DOLocalMoveY(570f, 0.3f)
                    .SetEase(Ease.InQuint))
                .Join(_revivalEventButton.transform.DOLocalMoveX(-800f, 0.3f )
                    .SetEase(Ease.InOutCirc))
                .Join(_menuButton.transform.DOLocalMoveY(460f, 0.3f)
                    .SetEase(Ease.InQuint))
                .OnComplete(() =>
                {
                    // After the retract, the milk hall child's z rotation is set to 10 degrees.
                    MilkHallButton.transform.GetChild(0).transform.localEulerAngles = new Vector3(0, 0, 10);
                })
                .Play();

            // Removes Open's completion handler. The rewind handler then hides the mask and
            // restores the open button once the backward play reaches its start.
            TweenAnimation.onComplete.RemoveAllListeners();

            TweenAnimation.onRewind.AddListener(() =>
            {
                Mask.SetActive(false);
                OpenButton.gameObject.SetActive(true);
                CloseButton.gameObject.SetActive(false);
            });

            TweenAnimation.DOPlayBackwards();

	        if (_isActiveBanner)
	        {
		        _bannerController.PlayHide();
	        }
	    }

        /// <summary>
        /// Listeners are wired once per instance; because the menu is destroyed and recreated, each
        /// new instance wires its own.
        /// </summary>
        void Start()
        {
            OpenButton.onClick.AddListener(() =>
            {
                Open();
            });
            CloseButton.onClick.AddListener(() =>
            {
                Close();
            });
            Bg_button.onClick.AddListener(() =>
            {
                Close();
            });

            QuestButton.onClick.AddListener(() =>
            {
                // Quest, Card, Gacha, Story and Milk Hall return early when already in their
                // target scene. Home, Shop and the menu button always transition.
                if (SceneTransitionManager.currentScene == SceneType.QuestAreaSelect) return;

                StartCoroutine(QuestStartUtil.StartQuest());
            });

            CardButton.onClick.AddListener(() =>
            {
                if (SceneTransitionManager.currentScene == SceneType.CharaMenu) return;

                SceneTransitionManager.GotoScene(SceneType.CharaMenu, null, TransitionType.FadeBlack);
            });

            GachaButton.onClick.AddListener(() =>
            {
                if (SceneTransitionManager.currentScene == SceneType.GachaTop) return;
                SceneTransitionManager.GotoScene(SceneType.GachaTop, null, TransitionType.BgChange);
            });

            StoryButton.onClick.AddListener(() =>
            {
                if (SceneTransitionManager.currentScene == SceneType.StorySelect) return;
                SceneTransitionManager.GotoScene(SceneType.StorySelect, null, TransitionType.BgChange);
            });

            HomeButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
            });

            ShopButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.ShopList, null, TransitionType.BgChange);
            });

            MilkHallButton.onClick.AddListener(() => 
            {
                if (SceneTransitionManager.currentScene == SceneType.MilkHall) return;

                SceneTransitionManager.GotoScene(SceneType.MilkHall, null, TransitionType.FadeBlack);
            });

            _menuButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.MenuTop, null, TransitionType.FadeBlack);
            });

            // The revival event button is shown only when player data and its revival info both
            // exist.
            var playerData = ContentsDataManager.Instance.playerData;
			var isEnableEvent = playerData != null && playerData.revival_fes_button_info != null;
			_revivalEventButton.gameObject.SetActive(isEnableEvent);
			if (isEnableEvent)
			{
				// revival_fes_button_info が null であることがあるので
				SetInfoRevivalButton(playerData.revival_fes_button_info);
			}

	        if (ContentsDataManager.Instance.playerData != null)
	        {
	            SetBannerInfo(ContentsDataManager.Instance.playerData.navi_menu_banner_info);
	        }
        }

        public void SetInfoRevivalButton(RevivalFesButtonInfo info)
        {
            _revivalEventButton.SetInfo(info);
        }

	    public void SetBannerInfo(List<Common.FlickBannerDto> bannerInfo)
	    {
	        // A null or empty list marks the banner inactive and hides it; a list of two entries
	        // activates it and passes both to the banner controller.
	        _isActiveBanner = bannerInfo != null && bannerInfo.Count > 0;
	        _bannerController.gameObject.SetActive(_isActiveBanner);
	        if (_isActiveBanner)
	        {
		        _bannerController.SetInfo(bannerInfo);
	        }
        }

		public class Factory : IGameObjectFactory
		{
			public GameObject CreateGameObject()
			{
				// Used by CreateIfNeeded to build the menu as a modeless upper view on the global
				// menu layer.
				return UpperViewManager.CreateAndShow("Prefabs/Common/Navi_Menu", UpperViewMode.Modeless, UpperViewLayer.GlobalMenu);
			}
		}
	}
}
