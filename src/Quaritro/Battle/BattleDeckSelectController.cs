/*
 * Runs the pre-battle deck selection screen: it reads the stage passed in by the previous scene,
 * fetches battle info from the server and lets the player choose how many consecutive battles
 * (1–3) to fight before starting. OnEnterScene runs once and calls GetAndRefresh, which replaces
 * _dto, rebuilds the deck view and calls Refresh. A card-list change listener runs GetAndRefresh
 * again. Refresh turns _dto and useDeckCount into gauges, labels and icons, and the battle-count
 * toggles change useDeckCount and call Refresh again. The start button checks cards and stamina
 * against useDeckCount, then hands _dto and the count to the battle play scene.
 */
using Quaritro.Battle.Play;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;
using Quaritro.Card.DeckEdit;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.Common;
using DG.Tweening;
using Quaritro.FriendList;
using Quaritro.Guide;
using Quaritro.Quest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;
using RALDATOR.UI;
using RALDATOR.UpperView;
using Quaritro.Model;

namespace Quaritro.Battle
{
	public class BattleDeckSelectController : SceneControllerBase
	{
		/// <summary>
		/// Character portraits for the first-battle guide: downloaded in OnEnterScene when the
		/// guide is at its start step, then loaded in CoShowBattleGuideIfNeeded, where entries 0, 1
		/// and 2 each back two of the six messages.
		/// </summary>
		readonly string[] _tutorialCharaImageNames = new[]
		{
			"tutorial/chara/tutorial_chara_nn00ad.png",
			"tutorial/chara/tutorial_chara_nn00aa.png",
			"tutorial/chara/tutorial_chara_nn00ac.png"
		};

		/// <summary>
		/// The {0} slot is filled with 1 to 3 both when registering the download and when loading,
		/// so the two loops must use the same range.
		/// </summary>
		private const string BattleDeckSelectGuideImagePathFormat = "/tutorial/body/Img_Tutorial_Battle_Setting_{0}.png";

		/// <summary>
		/// メインのコントローラーをシーンロード完了して1つ目のフレームで取得のため、static化。
		/// </summary>
		public static BattleDeckSelectController Main { get; private set; }

		/// <summary>
		/// Opened by OnStartButtonClick when the player's SP is below the cost of the chosen battle
		/// count.
		/// </summary>
		[Header("Prefab")]
		[SerializeField]
		private GameObject _recoveryItemDialogPrefab;

		/// <summary>
		/// Created by the link-skill button and given the current _dto.
		/// </summary>
		[SerializeField]
		private BattleDeckSelectSkillConfirmPopup pfLinkSkillConfirmPopup;

		/// <summary>
		/// Shown on a long tap of the cooperator thumbnail, filled with the friend's card detail
		/// fetched from the server.
		/// </summary>
		[SerializeField]
		private CardDetailController pfCardDetailPopup;


		[Header("子コントローラ")]
		[SerializeField]
		private BattleDeckSelectSetController _deckSetController;

		[SerializeField]
		private AreaHeaderController AreaHeaderController;

		[Header("全体")]
		[SerializeField]
		private CountAnimationText _sp;
		[SerializeField]
		private CountAnimationText _fesSp;
		/// <summary>
		/// Parallel to SpLabels; the stamina loop indexes both by SpLabels.Length, so this array
		/// needs at least as many entries.
		/// </summary>
		[SerializeField]
		private RawImage[] SpImages;
		[SerializeField]
		private GameObject[] SpLabels;
		[SerializeField]
		private RawImage _bgImage;
		/// <summary>
		/// One root per deck, indexed like _dto.deck in SetDeckActive, so it must cover every deck
		/// the server returns.
		/// </summary>
		[SerializeField]
		private List<RectTransform> _deckList;
		/// <summary>
		/// Balloon i animates only when useDeckCount equals i + 2, so the single-battle choice
		/// shows none.
		/// </summary>
		[SerializeField]
		private List<Animator> _balloonList;

		[Header("ゲージ")]
		[SerializeField]
		private CountAnimationText _myTotalParam;
		[SerializeField]
		private Text _cardTypeLabel;
		[SerializeField]
		private CountAnimationText _enemyTotalParam;
		[SerializeField]
		private SlicedGauge _enemyGauge;
		/// <summary>
		/// Filled with the share of the enemy's remaining value covered by the deck's parameter
		/// without the specified-card bonus.
		/// </summary>
		[SerializeField]
		private SlicedGauge _myParamGauge;
		/// <summary>
		/// Filled with the share covered by the full parameter; shown only when the bonus is
		/// positive and is needed to clear.
		/// </summary>
		[SerializeField]
		private SlicedGauge _specifyParamGauge;

		[SerializeField]
		private Text _resultExpectLabel;

		/// <summary>
		/// Text key for the expected-result label, swapped for the fes key in areas with a fes id.
		/// </summary>
		private string successLabelKey = "battle_deck_select_expect_win";

		[SerializeField]
		private Text _gaugeEnemyNameLabel;

		/// <summary>
		/// Stays false until OnEnterScene has finished its downloads. Gauge updates started before
		/// then wait half a second in SetGaugeValue.
		/// </summary>
		private bool _initialized;

		/// <summary>
		/// Starts at zero scale, grows in PlayBalloonEffect and shrinks back in Refresh whenever
		/// the current choice does not clear.
		/// </summary>
		[SerializeField]
		private GameObject _successBalloon;

		[SerializeField]
		private FitWidthText _specifyParam;

		/// <summary>
		/// Shown only in fes battles, holding the comma-separated specified-card parameter.
		/// </summary>
		[SerializeField]
		private GameObject _specifyParamRoot;

		[Header("キャラ")]
		[SerializeField]
		private RawImage _charaImage;

		[SerializeField]
		private RawImage _enemyImage;

		/// <summary>
		/// Exactly one icon is active, the one at index enemy color − 1.
		/// </summary>
		[SerializeField]
		private List<GameObject> _enemyTypeIconList;

		[SerializeField]
		private Text _enemyNameLabel;

		[SerializeField]
		private Text _enemyLevelLabel;

		[SerializeField]
		private List<GameObject> _myTypeIconList;

		[Header("Button")]
		[SerializeField]
		private Button _startButton;

		/// <summary>
		/// Overlay shown over the start button while any used deck has an empty slot.
		/// </summary>
		[SerializeField]
		private GameObject _startButtonGrayObject;

		/// <summary>
		/// Used in place of _startButton when the area has a fes id.
		/// </summary>
		[SerializeField]
		private Button _fesStartButton;

		/// <summary>
		/// Visible only in fes battles; it retires the battle on the server and returns to the
		/// event top.
		/// </summary>
		[SerializeField]
		private Button _retireButton;

		/// <summary>
		/// 1, 2, 3戦のトグルのリスト
		/// </summary>
		[SerializeField]
		private List<Toggle> _toggleList;

		/// <summary>
		/// Shown after the gauge animation when the deck cannot clear, and opens the
		/// server-supplied on-lose popup.
		/// </summary>
		[SerializeField]
		private Button _battleTipsButton;

		[Header("協力者")]
		[SerializeField]
		private GameObject cardThumbnail; //協力者♡ボタン

		[Header("リンクスキル表示ボタン")]
		[SerializeField]
		private Button _skillCheckButton;
		[SerializeField]
		private GameObject badgeLinkSkillCount;
		[SerializeField]
		private Text lbLinkSkillCount;

		[Header("残り時間")]
		[SerializeField]
		private GameObject goRemainingTime;
		[SerializeField]
		private CountdownTimerText lbRemainingTime;

		[Header("強さ表示")]
		[SerializeField]
		private GameObject goEnemyStrength;
		/// <summary>
		/// Three parts mapped to middle, strong and strongest battle types in OnEnterScene.
		/// </summary>
		[SerializeField]
		private List<GameObject> goEnemyStrengthParts;
		[SerializeField]
		private Text lbEnemyStrength;
		[SerializeField]
		private Transform _messageAmuletsGrid;
		/// <summary>
		/// Built only when the area has a fes id. The light type has no entry, which is why
		/// GetAndRefresh skips the lookup for it.
		/// </summary>
		private Dictionary<BattleType, GameObject> _dicStrengthParts;

		/// <summary>
		/// Replaced in OnEnterScene by the parameter from the previous scene.
		/// </summary>
		private BattleDeckSelectSceneParam _sceneParam = new BattleDeckSelectSceneParam();
		private BattleInfoPostParameter postParam = new BattleInfoPostParameter();
		/// <summary>
		/// Server battle info; every UI method below reads it, and GetAndRefresh replaces it only
		/// on success.
		/// </summary>
		private BattleInfoDto _dto;
		private List<CardSummaryDto> _cardList;
		/// <summary>
		/// True when the full parameter for the chosen count reaches the enemy's remaining value
		/// (hardle − progress).
		/// </summary>
		private bool _isClear;
		/// <summary>
		/// True when the parameter without the specified-card bonus already reaches that remaining
		/// value.
		/// </summary>
		private bool _isClearExceptSpecify;
		private CountAnimationText _spText;
		/// <summary>
		/// Number of consecutive battles chosen, from 1 to the number of decks; also the SP or item
		/// cost.
		/// </summary>
		private int useDeckCount = 1;

		/// <summary>
		/// 消費行動力 (戦闘数と同じ)
		/// </summary>
		private int SpCost
		{
			get { return useDeckCount; }
		}

		public override IEnumerator OnEnterScene()
		{
			// Set before the base call and before any yield, so the cooperator thumbnail handler
			// created later can reach this instance through Main.
			Main = this;
			yield return base.OnEnterScene();

			// With no parameter the screen has no stage to show, so it returns to Home and stops.
			_sceneParam = (BattleDeckSelectSceneParam)SceneTransitionManager.currentSceneParam;
			if (_sceneParam == null)
			{
				SceneTransitionManager.GotoScene(SceneType.Home);
				yield break;
			}

			postParam = _sceneParam.postParam;

			// Fes battles get their own BGM track.
			var bgm = _sceneParam.selectStage.IsFesBattle ? "bgm18" : "bgm08";
			SoundManager.BGM.Play(bgm);

			// ガイドがある場合は通信を行ってガイド画像ロードまでを行う
			var guideStep = SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle);
			// The guide images and portraits are downloaded here first, so the guide coroutine can
			// load them without waiting.
			if (guideStep == (int)GuideStep.Start)
			{
				for (int i = 0; i < 3; i++)
				{
					var guideImageName = string.Format(BattleDeckSelectGuideImagePathFormat, i + 1);
					TextureLoader.Default.RegisterDownloadInfo(guideImageName);
				}
				foreach (var name in _tutorialCharaImageNames)
				{
					TextureLoader.Default.RegisterDownloadInfo(name);
				}
				yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
			}

			Debug.Log("_sceneParam.selectStage.area.MArea.m_fes_id = " + _sceneParam.selectStage.area.MArea.m_fes_id);
			// Fes areas cache the fes master data, use the fes result label and build the strength
			// map that GetAndRefresh reads.
			if (_sceneParam.selectStage.area.MArea.m_fes_id > 0)
			{
				SingletonBehaviour<ContentsDataManager>.Instance.CacheMFesDataIfNull(_sceneParam.selectStage.area.MArea.MFes, _sceneParam.selectStage.area.is_revival);
				successLabelKey = "fes_battle_deck_select_expect_win";
				_dicStrengthParts = new Dictionary<BattleType, GameObject>
				{
					{ BattleType.middle, goEnemyStrengthParts[0] },
					{ BattleType.strong, goEnemyStrengthParts[1] },
					{ BattleType.strongest, goEnemyStrengthParts[2] }
				};
			}

			// If the first fetch fails, nothing below runs: buttons, gauge listeners and the guide
			// are never set up.
			bool isConnectionSuccess = false;
			yield return GetAndRefresh((isSuccess_) => isConnectionSuccess = isSuccess_);
			if (!isConnectionSuccess) yield break;

			// The enemy image is downloaded, and this waits for it before drawing into
			// _enemyImage.
			if (!string.IsNullOrEmpty(_dto.enemy.image_file_name))
			{
				_enemyImage.gameObject.SetActive(true);
				// 敵画像読み込み
				TextureLoader.Story.RegisterDownloadInfo(_dto.enemy.image_file_name);
				yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
				TextureLoader.Story.Load(_dto.enemy.image_file_name, _enemyImage);
			}

			// カード立絵
			if (_dto.enemy.m_card_id > 0)
			{
				_charaImage.gameObject.SetActive(true);
				var cardImageData = new CardFullLoadInfo()
				{
					imageType = CardFullImageType.full_length,
					id = _dto.enemy.m_card_id,
					limitBreakFlag = _dto.enemy.display_limit_break_flag
				};
				TextureLoader.CardFull.RegisterDownloadInfo(cardImageData);
				yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
				TextureLoader.CardFull.Load(cardImageData, _charaImage);
				CardFullLayoutUtil.SetLayoutUIRoot(cardImageData.id, cardImageData.limitBreakFlag,
					_charaImage.transform, Card.CardFullLayoutUtil.LayoutType.Body);
			}

			// Marks downloads as done, so later gauge updates in SetGaugeValue skip the
			// half-second delay.
			_initialized = true;

			// Completed.AddPersistentListenerした時に呼ばれた場合がある。
			// その対策で最初に透明にしておく
			_successBalloon.transform.localScale = Vector3.zero;

			// When the base gauge finishes, the balloon plays if the deck clears without the
			// bonus. If the bonus gauge is hidden, this is also the last gauge, so it decides the
			// tips button.
			_myParamGauge.onCompleteAnimation.AddListener(() =>
			{
				if (_isClearExceptSpecify)
					PlayBalloonEffect();

				if (!_specifyParamGauge.gameObject.activeSelf)
					_battleTipsButton.gameObject.SetActive(!_isClear);
			});

			// With a bonus list, the bonus gauge finishes last. Example: remaining 800, total 900
			// and bonus 150 give 750 without the bonus, so only the full parameter clears and this
			// listener plays the balloon.
			if(_dto.battle_deck_info.specify_param_list != null)
			{
				_specifyParamGauge.onCompleteAnimation.AddListener(() =>
				{
					if (_isClear && !_isClearExceptSpecify)
						PlayBalloonEffect();

					_battleTipsButton.gameObject.SetActive(!_isClear);
				});
			}

			// Init UI
			if (_sceneParam.selectStage.area.MArea.m_fes_id > 0)
			{
				_fesStartButton.onClick.AddListener(OnStartButtonClick);
				_fesStartButton.gameObject.SetActive(true);
			}
			else
			{
				_startButton.onClick.AddListener(OnStartButtonClick);
				_startButton.gameObject.SetActive(true);
			}

			_retireButton.gameObject.SetActive(_sceneParam.selectStage.IsFesBattle);
			_retireButton.onClick.AddListener(OnRetireButtonClick);
			// The popup receives _dto as it is when clicked, so it reflects the latest successful
			// refresh.
			_skillCheckButton.onClick.AddListener(() =>
			{
				var popup = UpperViewManager.CreateAndShow(pfLinkSkillConfirmPopup);
				popup.Init(_dto);
			});
			_battleTipsButton.onClick.AddListener(() =>
			{
				CommonPopupManager.Show(_dto.on_lose_popup);
			});

			// Set NavigationController
			NavigationController.Instance.SetBackButtonCallback(OnBackButtonClick);

			// Shows the active item-effect message in the amulet grid when the server reports one,
			// and hides the grid otherwise.
			if(_dto.effect_info != null && _dto.effect_info.is_active_effect)
            {
				new MessageAmuletsObjectManager().ShowAmuletsMessageObject(_messageAmuletsGrid, _dto.effect_info.label_text, true);
				_messageAmuletsGrid.gameObject.SetActive(true);
			}
			else
            {
				_messageAmuletsGrid.gameObject.SetActive(false);
			}

			// Started without waiting; it exits at once unless the guide is at its start step.
			StartCoroutine(CoShowBattleGuideIfNeeded());
		}

		public override IEnumerator OnExitScene()
		{
			// Closes any running guide before leaving, so its overlay does not carry into the next
			// scene.
			if (TutorialManager.isRunning)
			{
				yield return TutorialManager.EndTutorialAndWait();
				TutorialManager.DestroyAll();
			}

			// The specified-card data is tied to this screen and is removed on every exit.
			if (UCardSpecifyParam.Exists())
			{
				// このシーンを離脱する際は必ず削除
				UCardSpecifyParam.Instance.Delete();
			}
		}

		/// <summary>
		/// Reuses the current scene parameter for the friend selection scene.
		/// </summary>
		public void GotoFriendSelect()
		{
			SceneTransitionManager.GotoScene(SceneType.BattleFriendSelect, _sceneParam, TransitionType.BgChange);
		}

		private IEnumerator GetAndRefresh(Action<bool> resultCallback_ = null)
		{
			bool succeeded = false;
			// _dto is replaced only on success, so a failed call keeps the data the scene was
			// set up with.

			if (UCardSpecifyParam.Exists())
				UCardSpecifyParam.Instance.SetInSync();

			// Stores the result only on success. The specified-card list is copied whenever a
			// response object exists, even if the call failed.
			yield return new BattleInfoApi(postParam).ConnectAndWait(delegate (bool suc, BattleInfoDto dto)
			{
				succeeded = suc;
				if (suc)
					_dto = dto;

				if (dto != null && dto.specify_card_list != null)
					UCardSpecifyParam.Instance.Set(dto.specify_card_list);
			});

			// The result is reported before the early exit, so OnEnterScene can stop on failure.
			if (resultCallback_ != null)
				resultCallback_(succeeded);
			if (!succeeded)
				yield break;

			// _cardList キャッシュ更新
			_cardList = CardManager.UCardList;

			// 背景の読み込み
			bool loaded = false;
			// Waits for the stage background to load before building the deck view.
			TextureLoader.Default.LoadOrDownload("/bg/body/" + _sceneParam.selectStage.MBattle.background_file_name, _bgImage, () => { loaded = true; });
			yield return new WaitUntil(() => loaded);

			// Deck Init
			_deckSetController.Initialize(_cardList, _dto);
			// Re-registers the toggle handlers for the current number of decks.
			SetToggleEvent(_dto.deck);

			// Refresh UI
			Refresh();

			// 協力者
			_dto.cooperator_card.OwnerUid = _sceneParam.postParam.cooperator_id;
			// Placed at a fixed local position inside the deck set controller.
			var cooperatorThumbnail = Instantiate(cardThumbnail, _deckSetController.transform) as GameObject;
			cooperatorThumbnail.transform.localPosition = new Vector3(283f, 166f);
			SmallThumbnailItemController cooperatorCell = cooperatorThumbnail.GetComponent<SmallThumbnailItemController>();
			// Draws the cooperator card at 0.7 scale, judged against the enemy's color.
			cooperatorCell.DrawData(new ThumbnailDrawData(_dto.cooperator_card, 0.7f, DefaultThumbnailType.NotSet,
				new[] { false, true, true, false, false, true, false, false, true }), _dto.enemy.color.ToCardStatusType(), true);
			// A tap goes to friend selection through the static Main instance.
			cooperatorCell.onClick.AddSingleListener(() => Main.GotoFriendSelect());
			// A long tap does nothing without a cooperator owner. Otherwise it fetches the
			// friend's card detail and shows it in the popup.
			cooperatorCell.onLongTap.AddSingleListener(() =>
			{
				if (_dto.cooperator_card.OwnerUid <= 0)
					return;

				var api = new FriendCardDetailApi();
				api.AddPostParameter(new FriendCardDetailPostParameter(_dto.cooperator_card.OwnerUid, _dto.cooperator_card.card_number));
				api.Connect<FriendCardDetailDto>((suc, dto) =>
				{
					if (!suc) return;

					//協力者の覚醒カードに絞った限界突破数を選択カードとして上書きする
					//カード覚醒しない時は音ゲー選択の一番下を使う
					if (_dto.cooperator_card.specify_params != null)
					{
						// The server-sent detail is overridden only when at least one specified
						// value is positive. All-zero values keep the detail's own values.
						if (_dto.cooperator_card.specify_params.Any( d => d > 0))
						{
							dto.card_detail.specify_params = _dto.cooperator_card.specify_params;
						}
					}

					var popup = UpperViewManager.CreateAndShow(pfCardDetailPopup);
					popup.Initialize(dto.card_detail, false, null, true, _cardList, false);
				});
			});

			// 発動リンク数
			lbLinkSkillCount.text = _dto.ActiveLinkSkillCount.ToString();
			// The link badge appears only when at least one link skill is active.
			badgeLinkSkillCount.SetActive(_dto.ActiveLinkSkillCount > 0);

			// 体力表示
			bool isStaminaItem = _dto.battle_info.stamina_m_item_id > 0;
			// A positive stamina item id means the battle costs that item instead of SP, so the SP
			// labels give way to the item icon.
			for (int i = 0; i < SpLabels.Length; i++)
			{
				SpLabels[i].SetActive(!isStaminaItem);
				SpImages[i].gameObject.SetActive(isStaminaItem);
			}
			if (isStaminaItem)
			{
				TextureLoader.Item.LoadOrDownload(
					_dto.battle_info.stamina_m_item_id,
					delegate (Texture2D texture)
					{
						// The texture arrives later, so the array and its entries are checked
						// before use.
						if (SpImages == null)
							return;

						foreach (var image in SpImages)
						{
							if (image == null)
								continue;

							image.texture = texture;
						}
					});
			}

			// コスト表示
			AreaHeaderController.Initialize(_dto.battle_info.display_cost_list);

			// カード一覧の変更リスナー登録
			SingletonBehaviour<ContentsDataManager>.Instance.AddOnCardListChangedListener(gameObject,
				() => StartCoroutine(GetAndRefresh()));


			// A fes battle with an end date shows the remaining time and strength and sets up the
			// help button. It then returns early, so the hide calls below are skipped.
			if(_sceneParam.selectStage.IsFesBattle)
			{
				if(_dto.enemy.limit_end_date != null)
				{
					//敵の強さ
					var second = _dto.enemy.limit_end_date.Value - SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date;
					// Seconds from the server's current time to the end date, truncated to int; an
					// end one hour away gives 3600.
					lbRemainingTime.SetRestSecond((int)(second).TotalSeconds);
					lbEnemyStrength.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_type_" + _sceneParam.selectStage.MBattle.battle_type);
					// The light type has no strength part in the map, so it only shows the text.
					if (_sceneParam.selectStage.MBattle.battle_type != BattleType.light)
					{
						_dicStrengthParts[_sceneParam.selectStage.MBattle.battle_type].SetActive(true);
					}
					SetFesNavigator();
					yield break;
				}
			}

			// Reached by every non-fes battle and by fes battles without an end date.
			goRemainingTime.SetActive(false);
			goEnemyStrength.SetActive(false);
		}

		private void Refresh()
		{
			// Each list holds one entry per possible battle count and is read at useDeckCount − 1.
			// The bonus counts as 0 when the server sends no bonus list.
			int specifyParam = 0;
			if(_dto.battle_deck_info.specify_param_list != null)
			{
				specifyParam = _dto.battle_deck_info.specify_param_list[useDeckCount - 1];
			}

			int totalParam = _dto.battle_deck_info.param_list[useDeckCount - 1];
			// Parameter without the specified-card bonus, used for the base gauge.
			int excludedParam = _dto.battle_deck_info.param_list[useDeckCount - 1] - specifyParam;

			// Display Param and RemainingTime
			int remainingTime = _dto.enemy.hardle - _dto.enemy.progress;
			int totalParamTextValue = totalParam + _dto.enemy.hardle;
			// Enemy's remaining share; hardle 1000 with progress 200 gives 0.8.
			float fullEnemyRemainingTimeRatio = (float)(_dto.enemy.hardle - _dto.enemy.progress) / _dto.enemy.hardle;

			// Display the game after specify!
			_isClearExceptSpecify = excludedParam >= _dto.enemy.hardle - _dto.enemy.progress;
			// Capped at the remaining share when the deck clears without the bonus. Otherwise,
			// with 750 of 1000, this gives 0.75, below the 0.8 mark.
			float enemyRemainingTime_exceptSpecify = _isClearExceptSpecify
				? fullEnemyRemainingTimeRatio
				: (float)excludedParam / _dto.enemy.hardle;

			// Display the game clear!
			_isClear = totalParam >= _dto.enemy.hardle - _dto.enemy.progress;

			// Picks the SP text for the area type and shows the battle count, which equals the
			// cost.
			_spText = (_sceneParam.selectStage.area.MArea.m_fes_id > 0) ? _fesSp : _sp;
			_spText.SetValueImmediate(useDeckCount);
			_myTotalParam.SetValue(totalParam);

			_enemyGauge.SetValueImmediate(fullEnemyRemainingTimeRatio);

			_enemyTotalParam.SetValue(remainingTime);

			//指定パラメータの表示ON/OFF
			_specifyParamRoot.SetActive((_sceneParam.selectStage.IsFesBattle));
			// Shows "0" when the server sends no bonus list.
			if (_sceneParam.selectStage.IsFesBattle)
			{
				string  text_speceifyParam = "0";
				bool isGetSpecifyParam = _dto.battle_deck_info.specify_param_list != null;
				if (isGetSpecifyParam)
				{
					var thisSpecifyParam = _dto.battle_deck_info.specify_param_list[useDeckCount - 1];
					text_speceifyParam = StringUtil.CreateCommaSeparatedNumber(thisSpecifyParam);
				}
				_specifyParam.SetValue(text_speceifyParam); 
            }
			//　覚醒ゲージ表示あり
			if (_dto.battle_deck_info.specify_param_list != null)
			{
				// The bonus gauge appears only when the bonus is positive and actually needed.
				// With a total of 900 against 800 remaining, it is capped at 0.8; otherwise it
				// shows total / hardle.
				var isEnableSpecifyParamGuage = (specifyParam > 0 && !_isClearExceptSpecify);
				_specifyParamGauge.gameObject.SetActive(isEnableSpecifyParamGuage);
				if (isEnableSpecifyParamGuage)
				{
					float enemyRemainingTime = _isClear
					? fullEnemyRemainingTimeRatio
					: (float)totalParam / _dto.enemy.hardle;

					StartCoroutine(SetGaugeValue(_specifyParamGauge, enemyRemainingTime));
				}
			}

			// The base gauge is always updated; its completion listener from OnEnterScene handles
			// the balloon and tips button.
			StartCoroutine(SetGaugeValue(_myParamGauge, enemyRemainingTime_exceptSpecify));

			// Hides the balloon when the chosen count no longer clears; clearing brings it back
			// through the gauge listeners.
			if (!_isClear)
			{
				_successBalloon.transform.DOScale(0f, 0.3f).SetEase(Ease.InCubic).OnComplete(() =>
				{
					_successBalloon.SetActive(false);
				}).Play();
			}

			_resultExpectLabel.text = SingletonBehaviour<ExternalTextController>.Instance.GetText(successLabelKey);
			_enemyLevelLabel.text = _dto.enemy.enemy_level;
			_enemyNameLabel.text = _dto.enemy.enemy_name;
			_gaugeEnemyNameLabel.text = _dto.enemy.enemy_name;

			// Enemy color starts at 1 for the first icon; a color of 0 leaves every icon off.
			for (int i = 0; i < _enemyTypeIconList.Count; i++)
			{
				_enemyTypeIconList[i].SetActive(i == ((int)_dto.enemy.color - 1));
			}

			// The player's type icon follows the enemy's color, since the deck parameter is
			// measured in that color.
			for (int i = 0; i < _myTypeIconList.Count; i++)
			{
				_myTypeIconList[i].SetActive(i == ((int)_dto.enemy.color - 1));
			}

			_cardTypeLabel.text = SingletonBehaviour<ExternalTextController>.Instance
				.GetText("battle_deck_select_param_" + _dto.enemy.color);

			// Dims the decks beyond the chosen count.
			SetDeckActive(useDeckCount);

			// Toggle
			for (int i = 0; i < _dto.deck.Count; i++)
			{
				// Each toggle has at least two Text children: the first one's parent shows when
				// the toggle is off, the second's when it is on.
				var texts = _toggleList[i].GetComponentsInChildren<Text>(true);
				texts[0].transform.parent.gameObject.SetActive(!_toggleList[i].isOn);
				texts[1].transform.parent.gameObject.SetActive(_toggleList[i].isOn);
			}

			// Example: useDeckCount 3 plays balloon 1 and stops the others.
			for (int i = 0; i < _balloonList.Count; i++)
			{
				if (i != useDeckCount - 2)
					_balloonList[i].SetBool("IsPlaying", false);
				else
					_balloonList[i].SetBool("IsPlaying", true);
			}

			// カードがセットされていない場合はボタンにフィルターをかける
			_startButtonGrayObject.SetActive(!IsCardSet());
		}

		/// <summary>
		/// Used for both gauges so the first update waits for the gauge material to be ready.
		/// </summary>
		private IEnumerator SetGaugeValue(IGauge gauge, float progress)
		{
			// SlicedGaugeMaterialがAwakeされた直後にSetValueすると見た目上のゲージ処理がされないので
			if (!_initialized)
				yield return new WaitForSeconds(0.5f);

			gauge.SetValue(progress);
		}

		/// <summary>
		/// Activates the balloon when the sequence starts and scales it from its current scale to 1
		/// over 0.3 s.
		/// </summary>
		private void PlayBalloonEffect()
		{
			DOTween.Sequence()
				.OnStart(() => _successBalloon.SetActive(true))
				.Append(_successBalloon.transform.DOScale(1f, 0.3f).SetEase(Ease.OutCubic))
				.Play();
		}

		/// <summary>
		/// Checks run in order: empty card slots, then SP when no stamina item is set, then the
		/// stamina item count; each failure shows its own popup and stays on the screen.
		/// </summary>
		private void OnStartButtonClick()
		{
			if (!IsCardSet())
			{
				AlertManager.ShowConfirmAlert(
					SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"),
					SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_card_shortage_popup_caption"),
					null, UpperViewLayer.Alert, AlertManager.SizeType.Small);
				return;
			}

			// 行動力を消費する際のチェック
			// 戦闘で示されている数値用意できない場合は、回復ダイアログを開いて回復を促す
			if (_dto.battle_info.stamina_m_item_id == 0 &&
				SingletonBehaviour<ContentsDataManager>.Instance.playerData.sp.current < SpCost)
			{
					var dialogObj = UpperViewManager.CreateAndShow(_recoveryItemDialogPrefab, UpperViewMode.Modal);
					var dialog = dialogObj.GetComponent<RecoveryItemDialog>();
					dialog.Initialize(RecoveryItemDialog.Mode.SP, ItemManager.UItemList, RecoveryItemDialog.Tab.Invalid);
				return;
			}

			// Item battles need one item per battle: three battles with two items owned fails.
			if(_dto.battle_info.stamina_m_item_id > 0 &&
			   ItemManager.CountOwnItems(new[]{_dto.battle_info.stamina_m_item_id}) < SpCost)
			{
				CommonPopupManager.Show(_dto.battle_info.less_stamina_popup);
				return;
			}

			// 最後にプレイしていた場所を記録
			if (!_sceneParam.selectStage.IsFesBattle)
			{
				// Only non-fes battles are recorded as the last played place.
				LastPlayedPlace.Set(_sceneParam.selectStage.area.m_area_stage_id, PlaceType.Battle, _sceneParam.selectStage.m_battle_id);
			}

			// The battle scene is chosen by the area's fes id, matching the start button choice in
			// OnEnterScene.
			SceneType _SceneType = (_sceneParam.selectStage.area.MArea.m_fes_id > 0)
				? SceneType.EventBattlePlay
				: SceneType.BattlePlay;

			// BattlePlaySceneParam の作成
			var param = new BattlePlaySceneParam
			{
				selectStage = _sceneParam.selectStage,
				postParam = new BattlePlayPostParameter()
				{
					m_battle_id = _sceneParam.selectStage.stage_id,
					cooperator_id = _sceneParam.postParam.cooperator_id,
					use_deck_count = useDeckCount
				},
				battleInfo = _dto,
				isClear = _isClear
			};

			// The battle scene receives _dto and the clear prediction, so it does not need to
			// fetch them again.
			SceneTransitionManager.GotoScene(_SceneType, param, TransitionType.FadeBlack);
		}

		/// <summary>
		/// Fes areas go back to the current fes event top. Other areas fetch the area list, find
		/// this stage by category, difficulty and area id, and reopen stage selection with the
		/// battle pre-selected. A failed fetch leaves the player here.
		/// </summary>
		private void OnBackButtonClick()
		{
			var _area = _sceneParam.selectStage.area;

			if (_area.IsFes)
			{
				new SceneTransitionService().GoToEventTop(
					SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_fes_id,
					SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isRevival,
					TransitionType.BgChange
				);
				return;
			}
			// バトル選択画面へ再取得せずに遷移
			new AreaListApi().Connect<AreaListDto>((suc, dto) =>
			{
				if (!suc) return;

				// The difficulty is parsed from the name of the stage's stage_type value.
				var uArea = dto.FindUAreaStage(_area.MArea.area_category, EnumUtil.Parse<AreaDifficulty>(_area.MAreaStage.stage_type.ToString()), _area.m_area_id);
				uArea.BattlePlace.select_flag = true;
				SceneTransitionManager.GotoScene(SceneType.QuestStageSelect, uArea, TransitionType.NoTransition);
			});
		}

		private void SetToggleEvent(List<BattleDeckDto> deckList)
		{
			for (int i = 0; i < deckList.Count; i++)
			{
				int tmpIndex = i;
				// Listeners are cleared first because GetAndRefresh calls this on each refresh and
				// would otherwise stack handlers.
				_toggleList[i].onValueChanged.RemoveAllListeners();
				// tmpIndex gives each handler its own copy; capturing the for variable i would
				// leave every handler with its final value.
				_toggleList[i].onValueChanged.AddListener(
					delegate (bool isOn)
					{
						//以前は、トグルがオンの場合何もせず、オフになった場合そこまでの戦闘数にしていたが
						//フルがオンの時とオフの時で表示を分けたいとのことで、
						//とりあえずの対応で現状維持(トグルがオフ→オンになった際に戦闘回数を下げるように)
						useDeckCount = tmpIndex + 1;
						// A toggle turning off also fires this handler, so the count ends at
						// whichever toggle fired last.
						Refresh();
					});
			}
		}

		/// <summary>
		/// リタイアボタン押下時の処理
		/// </summary>
		private void OnRetireButtonClick()
		{
			AlertManager.SizeType alertSize = AlertManager.SizeType.Small;
			string alertMessage = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_retire_popup_caption");
			if(_dto.effect_info != null && _dto.effect_info.is_active_effect)
            {
				alertSize = AlertManager.SizeType.Medium;
				alertMessage = SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_retire_popup_item_message_label");
			}
			AlertManager.ShowYesNoAlert(
				SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_retire_popup_title"),
				alertMessage,
				SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
				SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"), (bool isPositive) =>
				{
					if (isPositive)
					{
						var api = new BattleRetireApi(_sceneParam.selectStage.m_battle_id);
						api.Connect<BattleRetireDto>((success, dto) =>
						{
							if (!success) return;
							new SceneTransitionService().GoToEventTop(
								SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_fes_id,
								SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.isRevival,
								TransitionType.BgChange
							);
						});
					}
				}, layer: UpperViewLayer.Alert, sizeType: alertSize);
		}

		/// <summary>
		/// 使用するカードがセットされているかどうか
		/// </summary>
		/// <returns></returns>
		private bool IsCardSet()
		{
			// Only the first useDeckCount decks are checked, and any null slot makes the result
			// false; _dto.deck must hold at least that many decks.
			var result = true;
			for (int i = 0; i < useDeckCount; i++)
			{
				var deck = _dto.deck[i];
				// カードがセットされていないものがある場合は全体チェックをNGにする
				result = result && !deck.card_list.Contains(null);
			}

			return result;
		}

		/// <summary>
		/// 必要な分以外のデッキは表示を暗めにしておく
		/// </summary>
		/// <param name="useDeckCount"></param>
		private void SetDeckActive(int useDeckCount)
		{
			// Non-text graphics stay white for used decks (i < count), but text stays yellow up to
			// index count. With one battle, deck 1 is gray with yellow text and deck 2 is fully
			// dim.
			for (var i = 0; i < _dto.deck.Count; i++)
			{
				var deck = _dto.deck[i];
				var graphics = _deckList[i].GetComponentsInChildren<Graphic>(true);
				foreach (var g in graphics)
				{
					// The exact type is compared, so subclasses of Text get the non-text colors.
					if (g.GetType() != typeof(Text))
					{
						g.color = (i < useDeckCount) ? Color.white : Color.gray;	
					}
					else
					{
						g.color = (i <= useDeckCount) ? Color.yellow : new Color(0.5f, 0.5f, 0);
					}
				}
			}
		}

		private IEnumerator CoShowBattleGuideIfNeeded()
		{
			Debug.LogWarning("政府要請ガイド");
			Debug.LogWarning("現ガイド番号: " + SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle));
			// Runs only at the guide's start step, the same step for which OnEnterScene downloaded
			// the images.
			if (SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle) != (int)GuideStep.Start)
				yield break;

			TutorialManager.StartTutorial();
			TutorialManager.ShowOverlay();

			// デッキを自動編成する
			_deckSetController.EditDeckAutomatically(true);

			var guideTextures = new Texture[3];
			for (int i = 0; i < 3; i++)
			{
				// Synchronous loads, which rely on the downloads done in OnEnterScene.
				guideTextures[i] = TextureLoader.Default.Load(string.Format(BattleDeckSelectGuideImagePathFormat, i + 1));
			}

			var charaTex = new List<Texture2D>();
			foreach (var name in _tutorialCharaImageNames)
			{
				charaTex.Add(TextureLoader.Default.Load(name));
			}

			// Six messages shown in order, each portrait used twice and guide images only on the
			// second, third and fifth.
			yield return TutorialManager.ShowMessageAndWait(
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_4"),
				Vector2.zero, null, charaTex[0]),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_5"),
				Vector2.zero, guideTextures[0], charaTex[0]),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_6"),
				Vector2.zero, guideTextures[1], charaTex[1]),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_7"),
				Vector2.zero, null, charaTex[1]),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_8"),
				Vector2.zero, guideTextures[2], charaTex[2]),
				new TutorialMessageInfo(SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_guide_9"),
				Vector2.zero, null, charaTex[2])
			);

			yield return TutorialManager.HideMessageAndWait();
			var pos = TransformUtil.GetRelativePositionFromCanvas(_startButton.transform);
			// The focus area is the button's size plus 40 units in each dimension, centered on the
			// button.
			var size = _startButton.GetComponent<RectTransform>().sizeDelta + 40f * Vector2.one;
			// ゲーム開始ボタンにフォーカス
			var rect = new Rect(pos.x - size.x * 0.5f,
				pos.y + size.y * 0.5f, size.x, size.y);
			TutorialManager.ShowFocus(pos, size, TutorialFocusShape.Rectangle, false);
			// The arrow sits slightly above and to the right of the button's center, pointing down
			// at it.
			TutorialManager.ShowArrow(new Vector2(pos.x + 10f, pos.y + 32f), TutorialArrowDirection.Down);

			// ゲーム開始ボタンを持ち上げる
			TutorialManager.LiftUpObject(_startButton.gameObject, false, true);
		}

		/// <summary>
		/// Points the help button at the web help page, passing the fes battle help hash read from
		/// the text table.
		/// </summary>
		private void SetFesNavigator()
		{
			var etc = SingletonBehaviour<ExternalTextController>.Instance;
			var navi = NavigationController.Instance;
			var hash = etc.GetText("scene_help_id_BattleDeckSelect_fes");
			navi.SetHelpButtonCallback(() =>
			{
				string url = "/webview/page/help";
				var param = new Dictionary<string, string>();
				param.Add("hash", hash);
				WebviewPopupManager.Show(url, param, etc.GetText("how_to_play"));
			});
		}
	}
}
