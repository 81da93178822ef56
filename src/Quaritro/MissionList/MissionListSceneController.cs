/*
 * Drives the mission list screen in two modes chosen by the group id: group 1 shows a single
 * beginner list, and any other id shows a tabbed list of mission groups. On entry the id comes
 * from the scene parameter, the matching content is fetched from the server, and tutorial images
 * are queued for download. On appear, beginner cells with status 1 animate and their bonuses are
 * shown in a popup, followed by the beginner tutorial when that step is pending. In the tabbed
 * mode, tab changes go through onTabEvent to DrawMissionList, which fades out, redraws the
 * character, background and list, and then fades back in. Collecting rewards posts the ids to the
 * server, shows the result popup and refetches the whole view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Common;
using Quaritro.Model;
using Quaritro.ScriptEngine;
using Quaritro.Tutorial;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.MissionList
{
	public sealed class MissionListSceneController : SceneControllerBase
	{
		/// <summary>
		/// Read back as the current scene parameter on entry; a MissionGroupId of 0 is ignored, so
		/// the id later falls back to the first group the server returns.
		/// </summary>
		public class MissionListSceneParam
		{
			public MissionListSceneParam(int missionGroupId)
			{
				this.MissionGroupId = missionGroupId;
			}

			public int MissionGroupId { get; set; }
		}

		public class OnTabEvent : UnityEvent<int> { }

		/// <summary>
		/// Its single listener is set up in CoShowNormalMission and switches the view to the group
		/// id passed in; any earlier listeners are removed there first.
		/// </summary>
		public OnTabEvent onTabEvent { get { return this._onTabEvent; } }

		/// <summary>
		/// Formatted with each id in TutorialTextureIds, so 4 gives
		/// "/tutorial/body/Img_Tutorial_Mission_4.png"; OnEnterScene downloads these paths and the
		/// beginner tutorial loads them back with the same format.
		/// </summary>
		public const string TutorialImagePathFormat = "/tutorial/body/Img_Tutorial_Mission_{0}.png";
		/// <summary>
		/// The tutorial reads indexes 0 and 1 of the loaded list, so this needs at least two ids.
		/// </summary>
		public static List<int> TutorialTextureIds = new List<int>
		{
			1, 4
		};

		[SerializeField]
		private StoryFinishBonusPopup pfRewardConfirmPopup;
		[SerializeField]
		private TutorialPopup pfTutorialPopup;
		[SerializeField]
		private MissionLister beginnerLister;
		[SerializeField]
		private MissionLister lister;
		[SerializeField]
		private Toggle tgShowIncompleteOnly;
		[SerializeField]
		private Button pbReceiveAll;
		[SerializeField]
		private Text dailyCharaName;
		[SerializeField]
		private Text dailyCharaComment;
		[SerializeField]
		private RawImage _cardCharaImage;
		[SerializeField]
		private RawImage _defaultCharaImage;
		[SerializeField]
		private RawImage _backgroundImage;
		[SerializeField]
		private GameObject _backgroundWhite;
		[SerializeField]
		private CanvasGroup _beginnerMissionCanvas;
		[SerializeField]
		private CanvasGroup _normalMissionCanvas;
		[SerializeField]
		private GameObject _charaNameObject;
		[SerializeField]
		private GameObject _charaCommentObject;
		[SerializeField]
		private MissionListTabController _tabController;
		[SerializeField]
		private ScrollRect _scrollRect;

		/// <summary>
		/// Set at the start of OnEnterScene, before any yield, so it already points at this
		/// instance while the base entry runs.
		/// </summary>
		public static MissionListSceneController Main { get; private set; }

		/// <summary>
		/// 1 selects beginner mode (see IsBeginnerMission), and 0 means no group has been chosen
		/// yet.
		/// </summary>
		private int _missionGroupId;
		private OnTabEvent _onTabEvent = new OnTabEvent();
		/// <summary>
		/// Filled by CoShowBeginner with the bonuses of status 1 beginner missions, and shown as a
		/// popup after their cell animations in OnAppearScene.
		/// </summary>
		private List<Quaritro.Model.GiveBonus> _itemsAutoReceived = new List<Quaritro.Model.GiveBonus>();
		/// <summary>
		/// False while a reward popup is open; DrawMissionList waits on it, so a scene change to
		/// Home waits until that popup is closed.
		/// </summary>
		private bool _itemReceivePopupClosed = true;
		private Vector3 _cardCharaImageOriginalScale;
		private Vector3 _cardCharaImageOriginalPosition;
		/// <summary>
		/// Group last drawn by DrawMissionList; it starts at 0, so the first draw fades the whole
		/// normal canvas.
		/// </summary>
		private int _drawingMissionGroupId;
		private IEnumerator _missionTutorial;
		private TutorialPopup _tutorialPopup;

		public override IEnumerator OnEnterScene()
		{
			MissionListSceneController.Main = this;

			yield return base.OnEnterScene();

			// A null parameter passes the cast and leaves the id at its default of 0.
			var sceneParam = (MissionListSceneParam)RALDATOR.UpperView.SceneTransitionManager.currentSceneParam;
			if (sceneParam != null && sceneParam.MissionGroupId != 0)
			{
				this._missionGroupId = sceneParam.MissionGroupId;
			}

			// The mode is fixed here from the id known at entry; a group picked later in
			// CoShowNormalMission does not change these three objects.
			this._beginnerMissionCanvas.gameObject.SetActive(this.IsBeginnerMission());
			this._normalMissionCanvas.gameObject.SetActive(this.IsBeginnerMission() == false);
			this._tabController.gameObject.SetActive(this.IsBeginnerMission() == false);

			// The card image's scale and position are captured here, before the first content draw
			// starts. DrawMissionList restores these values before the card layout util
			// adjusts the transform, so the adjustments do not compound across tabs.
			this._cardCharaImageOriginalScale = this._cardCharaImage.transform.localScale;
			this._cardCharaImageOriginalPosition = this._cardCharaImage.transform.localPosition;

			// コンテンツ表示.
			yield return this.CoShowTabContent();

			MissionListSceneController.TutorialTextureIds
				.ForEach(i => RALDATOR.ResourceLoader.TextureLoader.Default.RegisterDownloadInfo(string.Format(TutorialImagePathFormat, i), RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default));
			// Waits for the queued tutorial images so that CoPlayBeginnerMissionTutorial can load
			// them directly.
			yield return RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(false,
				RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default, null,
				RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);

		}

		public override IEnumerator OnAppearScene()
		{
			yield return base.OnAppearScene();

			yield return new WaitForSeconds(0.5f);

			// ビギナー用ミッション受取アニメーション.
			if (this.IsBeginnerMission())
			{
				// The popup shown after the last animation lists _itemsAutoReceived, which
				// CoShowBeginner built with the same status test from the unfiltered mission list.
				var animationCellList = this.beginnerLister.GetCellList().Where(d => d.currentData.status == 1).ToList();
				if (animationCellList.Count > 0)
				{
					yield return this.StartCoroutine(this.ShowAniamtion(animationCellList, () =>
					{
						this.ShowReceivedItems(this._itemsAutoReceived);
					}));
				}
			}

			// ビギナーチュートリアル.
			if (TutorialUtility.IsTutorial(TutorialStep.BeginnerMission))
			{
				// The enumerator is kept in _missionTutorial and also run inline, so OnAppearScene
				// finishes only after the tutorial ends with its scene change to Top.
				this._missionTutorial = this.CoPlayBeginnerMissionTutorial();
				yield return this._missionTutorial;
			}
		}

		/// <summary>
		/// On failure nothing changes. On success the server's bonus list is shown in a popup, and
		/// CoShowTabContent refetches and redraws the current mode, which also rebinds the tab and
		/// receive-all handlers.
		/// </summary>
		public IEnumerator ReceiveReward(List<int> mMissionIdsToReceive)
		{
			bool succeeded = false;
			MissionGetBonusDto Dto = null;
			yield return new MissionGetBonusApi(mMissionIdsToReceive).ConnectAndWait<MissionGetBonusDto>((suc, dto) =>
			{
				succeeded = suc;
				Dto = dto;
			});

			if (!succeeded)
			{
				yield break;
			}

			this.ShowReceivedItems(Dto.get_mission_bonus_list);
			yield return this.CoShowTabContent();
		}

		public IEnumerator CoShowTabContent()
		{
			if (this.IsBeginnerMission())
			{
				yield return this.CoShowBeginner();
			}
			else
			{
				yield return this.CoShowNormalMission();
			}
		}

		/// <summary>
		/// Fetches the beginner missions, downloads the beginner popup image, and then fills the
		/// beginner lister; a failed request leaves the lister and _itemsAutoReceived as they were.
		/// </summary>
		private IEnumerator CoShowBeginner()
		{
			NavigationController.Instance.SetTitle(ExternalTextController.Instance.GetText("mission_list_title_beginner"));
			bool succeeded = false;
			MissionBeginnerListDto beginnerDto = null;
			yield return new MissionBeginnerListApi().ConnectAndWait<MissionBeginnerListDto>((suc, dto) =>
			{
				beginnerDto = dto;
				succeeded = suc;
			});
			if (!succeeded)
			{
				yield break;
			}

			TextureLoader.Default.RegisterDownloadInfo("tutorial/body/Img_Tutorial_Popup_Begginer_Mission_1.png",
				RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);
			yield return RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(true,
				RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default, null,
				RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);

			this._itemsAutoReceived = beginnerDto.beginner_mission.mission_list
				.Where(m => m.status == 1)
				.Select(m => m.MMission.GiveBonus)
				.ToList();
			// Missions with any detail whose condition is mission_group_clear are left out of the
			// list, but their bonuses still count in _itemsAutoReceived when their status is 1.
			var missionList = beginnerDto.beginner_mission.mission_list.Where(m => !m.MMission.MMissionDetails.Any(d => d.MMissionCondition.condition_type == MMissionCondition.ConditionType.mission_group_clear)).ToList();
			this.beginnerLister.SetItemList(missionList);
		}

		/// <summary>
		/// Draws are started with StartCoroutine rather than yielded, so this returns, and
		/// OnEnterScene goes on to its download, while the first fade and draw are still running.
		/// </summary>
		private IEnumerator CoShowNormalMission()
		{
			bool succeeded = false;
			MissionListsDto Dto = null;
			yield return new MissionListsApi().ConnectAndWait<MissionListsDto>((suc, dto) =>
			{
				succeeded = suc;
				Dto = dto;
			});
			if (!succeeded)
			{
				yield break;
			}

			// A zero group id means no group was requested, so the first group returned by the
			// server becomes the selected tab. An empty mission_lists leaves the id at 0.
			if (this._missionGroupId == 0 && Dto.mission_lists.FirstOrDefault() != null)
			{
				this._missionGroupId = Dto.mission_lists[0].m_mission_group_id;
			}

			this._tabController.Initialize(this, Dto);
			this._tabController.SelectTab(this._missionGroupId);
			this._onTabEvent.RemoveAllListeners();
			// The listener captures this Dto, so tab switches redraw from the data of the latest
			// fetch; clearing the listeners first keeps a refetch after ReceiveReward from
			// stacking handlers.
			this._onTabEvent.AddListener(missionGroupId =>
			{
				this._missionGroupId = missionGroupId;
				this._tabController.SelectTab(this._missionGroupId);
				this.StartCoroutine(this.DrawMissionList(Dto));
			});

			this.StartCoroutine(this.DrawMissionList(Dto));
		}

		/// <summary>
		/// Looks up the selected group in the DTO and in master data, then applies the title,
		/// character text, character image and background, and redraws the list. If either lookup
		/// fails, the scene goes to Home once any reward popup is closed.
		/// </summary>
		private IEnumerator DrawMissionList(MissionListsDto missionListsDto)
		{
			bool animationFinished = false;
			// Switching from group 3 to group 5 fades the whole normal canvas, while redrawing
			// group 5 again after a reward refresh fades only the lister's CanvasGroup.
			var animationTarget = this._drawingMissionGroupId != this._missionGroupId ? this._normalMissionCanvas : this.lister.GetComponent<CanvasGroup>();
			animationTarget.DOFade(0f, 0.2f).OnComplete(() => 
			{
				animationFinished = true;
			});

			yield return new WaitUntil(() => animationFinished);

			var missionLists = missionListsDto.mission_lists
				.FirstOrDefault(x => x.m_mission_group_id == this._missionGroupId);

			if (missionLists == null)
			{
				yield return new WaitUntil(() => this._itemReceivePopupClosed);
				RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.Home, null, RALDATOR.UpperView.TransitionType.FadeBlack);
				yield break;
			}

			var missionGroup = MasterDataRepository.missionGroup.FindOne(missionLists.m_mission_group_id);
			if (missionGroup == null)
			{
				yield return new WaitUntil(() => this._itemReceivePopupClosed);
				RALDATOR.UpperView.SceneTransitionManager.GotoScene(RALDATOR.UpperView.SceneType.Home, null, RALDATOR.UpperView.TransitionType.FadeBlack);
				yield break;
			}

			NavigationController.Instance.SetTitle(missionGroup.name);
			this.dailyCharaName.text = missionGroup.chara_name;
			this._charaNameObject.SetActive(string.IsNullOrEmpty(missionGroup.chara_name) == false);
			this.dailyCharaComment.text = missionGroup.comment;
			this._charaCommentObject.SetActive(string.IsNullOrEmpty(missionGroup.comment) == false);

			// If both a card id and a file name are set, both objects are activated but only the
			// card texture is loaded.
			bool isCardCharaImage = missionGroup.m_card_id != 0;
			bool isDefaultCharaImage = string.IsNullOrEmpty(missionGroup.image_file_name) == false;
			this._cardCharaImage.gameObject.SetActive(isCardCharaImage);
			this._defaultCharaImage.gameObject.SetActive(isDefaultCharaImage);
			if (isCardCharaImage)
			{
				var cardInfo = new CardFullLoadInfo
				{
					id = missionGroup.m_card_id,
					limitBreakFlag = missionGroup.display_limit_break_flag
				};
				TextureLoader.CardFull.RegisterDownloadInfo(cardInfo, ResourceDownloader.QueueType.Default);
				yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default, null, ResourceDownloader.QueueType.Default);

				TextureLoader.CardFull.Load(cardInfo, this._cardCharaImage);

				// Restoring the captured transform first keeps the layout util's adjustment from
				// stacking on the previous group's adjustment.
				this._cardCharaImage.transform.localScale = this._cardCharaImageOriginalScale;
				this._cardCharaImage.transform.localPosition = this._cardCharaImageOriginalPosition;
				CardFullLayoutUtil.SetLayoutUIRoot(missionGroup.m_card_id, missionGroup.display_limit_break_flag, this._cardCharaImage.transform, CardFullLayoutUtil.LayoutType.Face, CardFullLayoutUtil.FaceScaleType.Adjust);
			}
			else if (isDefaultCharaImage)
			{
				TextureLoader.Default.RegisterDownloadInfo(missionGroup.image_file_name, ResourceDownloader.QueueType.Default);
				yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default, null, ResourceDownloader.QueueType.Default);
				TextureLoader.Default.Load(missionGroup.image_file_name, this._defaultCharaImage);
				// Sizes the image to the loaded texture's own pixel size.
				this._defaultCharaImage.SetNativeSize();
			}

			bool isBackground = string.IsNullOrEmpty(missionGroup.background_file_name) == false;
			this._backgroundImage.gameObject.SetActive(isBackground);
			// The white backing is shown and hidden together with the background image.
			this._backgroundWhite.SetActive(isBackground);
			if (isBackground)
			{
				RALDATOR.ResourceLoader.TextureLoader.Default.RegisterDownloadInfo(missionGroup.background_file_name,
					RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);
				yield return RALDATOR.ResourceLoader.ResourceDownloader.StartDownloadAndWait(true,
				RALDATOR.ResourceLoader.ResourceDownloader.LoadingResourceViewType.Default, null,
				RALDATOR.ResourceLoader.ResourceDownloader.QueueType.Default);
				RALDATOR.ResourceLoader.TextureLoader.Default.Load(missionGroup.background_file_name, this._backgroundImage);
			}

			this.RedrawScroll(missionLists);

			animationFinished = false;
			animationTarget.DOFade(1f, 0.5f).OnComplete(() =>
			{
				animationFinished = true;
			});
			// Recorded before the fade-in ends, so a tab change made during the fade-in compares
			// against the new group.
			this._drawingMissionGroupId = this._missionGroupId;

			yield return new WaitUntil(() => animationFinished);
		}

		/// <summary>
		/// Rebuilds the list from one group's missions. When the toggle is on, status 0 missions
		/// are hidden; the rest are sorted by Order and the view jumps to the top.
		/// </summary>
		private void RedrawScroll(MissionListsDto.MissionLists missionLists)
		{
			var toShowMissionList = missionLists.mission_list.Where(m => (m.status != 0 || this.tgShowIncompleteOnly.isOn == false)).OrderBy(m => m.Order).ToList();
			this.lister.SetItemList(toShowMissionList);
			this._scrollRect.verticalNormalizedPosition = 1f;

			// The receive-all ids are taken from the full list at redraw time, whatever the toggle
			// shows; when no mission has status 1 the button is disabled.
			var missionIdsCompleted = missionLists.mission_list.Where(m => m.status == 1).Select(m => m.m_mission_id).ToList();
			this.pbReceiveAll.interactable = missionIdsCompleted.Count > 0;
			// Listeners are replaced rather than added on each redraw, because both handlers lead
			// back here and would otherwise multiply.
			this.pbReceiveAll.onClick.RemoveAllListeners();
			this.pbReceiveAll.onClick.AddListener(() =>
			{
				this.StartCoroutine(this.ReceiveReward(missionIdsCompleted));
			});

			this.tgShowIncompleteOnly.onValueChanged.RemoveAllListeners();
			// The toggle only refilters the current group; it does not refetch or fade.
			this.tgShowIncompleteOnly.onValueChanged.AddListener(isOn =>
			{
				this.RedrawScroll(missionLists);
			});
		}

		/// <summary>
		/// An empty list returns before the flag is cleared, so waits on _itemReceivePopupClosed do
		/// not block when nothing was received.
		/// </summary>
		private void ShowReceivedItems(List<Quaritro.Model.GiveBonus> items)
		{
			if (items.Count == 0)
			{ return; }

			var receivedText = items.Select(i => i.Description).Aggregate((a, b) =>
			{
				return a + "\n" + b;
			}) + "\nを受け取りました";

			// This is set back to true only by the popup's close callback.
			this._itemReceivePopupClosed = false;
			UpperViewManager.CreateAndShow(this.pfRewardConfirmPopup, UpperViewMode.Popup, UpperViewLayer.Popup)
				.SetData(items, ExternalTextController.Instance.GetText("mission_list_receive_popup_title"), () =>
				{
					this._itemReceivePopupClosed = true;
				}, true);
		}

		/// <summary>
		/// Plays each cell's animation half a second apart. The end callback is attached to the
		/// last cell's AnimationEventCommon, so it fires when that animation signals its end, which
		/// can come after this coroutine returns. The empty check matters because LastOrDefault
		/// would give null.
		/// </summary>
		private IEnumerator ShowAniamtion(List<MissionListerCell> cellList, System.Action endCallback)
		{
			if (cellList.Count == 0)
			{
				yield break;
			}

			cellList.LastOrDefault().GetComponent<AnimationEventCommon>().endCallback = () =>
			{
				if (endCallback != null)
				{
					endCallback();
				}
			};

			foreach (var cell in cellList)
			{
				cell.PlayAnimation();
				yield return new WaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Shows the overlay and a first message, pauses two seconds, then shows three messages
		/// using the pre-downloaded images. Next it opens a four-page popup lifted above the
		/// overlay. After the close button is clicked and the hide finishes, it reports the step,
		/// ends the tutorial and moves the scene to Top.
		/// </summary>
		private IEnumerator CoPlayBeginnerMissionTutorial()
		{
			TutorialManager.StartTutorial();
			TutorialManager.ShowOverlay();

			yield return new WaitForSeconds(0.5f);

			// Loads the same paths that OnEnterScene downloaded; index 0 goes with message6 and
			// index 1 with message7.
			var tutorialTextures = TutorialTextureIds
				.Select(i => RALDATOR.ResourceLoader.TextureLoader.Default.Load(string.Format(TutorialImagePathFormat, i)))
				.ToList();

			yield return TutorialUtility.ShowMessageAndWait(new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message5")));
			TutorialManager.HideMessage();
			TutorialManager.HideOverlay();

			yield return new WaitForSeconds(2);

			TutorialManager.ShowOverlay();
			yield return TutorialUtility.ShowMessageAndWait(new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message6"),
				Vector2.zero,
				tutorialTextures[0],
				TutorialChara.nn00ac),
				new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message7"),
				Vector2.zero,
				tutorialTextures[1]),
				new TutorialMessageInfo(ExternalTextController.Instance.GetText("tutorial_summary_message8"),
				Vector2.zero,
				null,
				TutorialChara.nn00ac));
			TutorialManager.HideMessage();

			// チュートリアルポップアップ表示.
			bool showCompleted = false;
			bool hideCompleted = false;

			this._tutorialPopup = UpperViewManager.CreateAndShow(this.pfTutorialPopup, UpperViewMode.Popup, UpperViewLayer.Popup, () =>
			{
				showCompleted = true;
			}, true);

			// The popup has to finish showing before its lister is filled.
			yield return new WaitUntil(() => showCompleted == true);

			var popupDataList = new List<TutorialPopupData>()
			{
				new TutorialPopupData("Img_Tutorial_Popup_1.png"),
				new TutorialPopupData("Img_Tutorial_Popup_2.png"),
				new TutorialPopupData("Img_Tutorial_Popup_3.png"),
				new TutorialPopupData("Img_Tutorial_Popup_4.png"),
			};
			this._tutorialPopup.tutorialPopupListerView.SetItemList(popupDataList);
			this._tutorialPopup.onTapCloseButton.AddListener(() =>
			{
				UpperViewManager.Hide(this._tutorialPopup.gameObject, () =>
				{
					hideCompleted = true;
				}, true);
			});

			TutorialManager.LiftUpObject(this._tutorialPopup.gameObject, false);

			// Waits for the first click on the close button, then for hideCompleted, which only
			// the onTapCloseButton handler sets.
			yield return this._tutorialPopup.closeButton.OnClickAsObservable().First().ToYieldInstruction();
			yield return new WaitUntil(() => hideCompleted == true);

			yield return TutorialUtility.RequestTutorialStep();
			yield return TutorialManager.EndTutorialAndWait();
			TutorialManager.DestroyAll();

			RALDATOR.UpperView.SceneTransitionManager.GotoScene(SceneType.Top, null, TransitionType.BgChange);
		}

		/// <summary>
		/// Group id 1 is the beginner group; every other id, including 0, uses the tabbed view.
		/// </summary>
		private bool IsBeginnerMission()
		{
			return this._missionGroupId == 1;
		}
	}
}
