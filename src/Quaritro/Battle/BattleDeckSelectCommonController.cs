/*
 * Runs the battle deck-select scene: entry reads the scene parameter, picks the starting deck
 * count, may download tutorial images, fetches battle info, and only then initialises the view and
 * wires its buttons. GetAndRefresh is the shared fetch-and-redraw path; it stores the response in
 * _dto, loads the stage background, feeds the child controllers, builds the cooperator thumbnail
 * and skill badge, and re-runs itself when the card list changes. The deck toggles set
 * useDeckCount, which is also the SP cost, and Refresh redraws icons, deck tints and balloons from
 * it. The start button checks that every used deck is full and that SP suffices before moving on
 * to play.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Quaritro.Card;
using Quaritro.Battle.Play;
using Quaritro.Common;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.Guide;
using Quaritro.Model;
using RALDATOR.UI;
using Quaritro.Card.DeckEdit;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
    public class BattleDeckSelectCommonController : SceneControllerBase
    {
        #region property

        private const string BattleDeckSelectGuideImagePathFormat = "/tutorial/body/Img_Tutorial_Battle_Setting_{0}.png";
        
        [Header("Prefab")]
        [SerializeField] private GameObject _recoveryItemDialogPrefab = null;
        [SerializeField] private BattleDeckSelectSkillConfirmPopup pfLinkSkillConfirmPopup;
        [SerializeField] private CardDetailController pfCardDetailPopup;
        
        [Header("子コントローラ")]
        [SerializeField] private BattleDeckSelectSetController _deckSetController = null;
        [SerializeField] private BattleDeckSelectViewControllerBase _viewController = null;

        [Header("全体")]
        [SerializeField] private CountAnimationText _sp = null;
        [SerializeField] private RawImage _bgImage = null;
        [SerializeField] private System.Collections.Generic.List<RectTransform> _deckList = null;
        [SerializeField] private System.Collections.Generic.List<Animator> _balloonList = null;

        [Header("キャラ")]
        [SerializeField] private System.Collections.Generic.List<GameObject> _enemyTypeIconList = null;
        [SerializeField] private System.Collections.Generic.List<GameObject> _myTypeIconList = null;

        [Header("Button")]
        [SerializeField] private Button _startButton;
        [SerializeField] private GameObject _startButtonGrayObject = null;
        [SerializeField] private System.Collections.Generic.List<Toggle> _toggleList = null;
        [SerializeField] private Button _battleTipsButton = null;

        [Header("リンクスキル表示ボタン")]
        [SerializeField] private Button _skillCheckButton;
        [SerializeField] private GameObject _badgeLinkSkillCount;
        [SerializeField] private Image _badgeImage = null;
        [SerializeField] private Sprite _linkSkillBadge;
        [SerializeField] private Sprite _deckSkillBadge;
        [SerializeField] private Text _lbSkillCount = null;
        [Header("協力者")]
        [SerializeField] private GameObject _cardThumbnail = null;

        /// <summary>
        /// Set at the very start of OnEnterScene, before anything yields, so the instance is
        /// reachable for the rest of entry.
        /// </summary>
        public static BattleDeckSelectCommonController Main { get; private set; }

        private BattleDeckSelectSceneParam _sceneParam = new BattleDeckSelectSceneParam();
        private BattleInfoDto _dto;
        /// <summary>
        /// The SP cost equals the number of decks used; e.g. three decks need at least 3 current SP
        /// to start.
        /// </summary>
        private int SpCost => useDeckCount;
        private BattleInfoPostParameter postParam = new BattleInfoPostParameter();
        /// <summary>
        /// Defaults to one deck; OnEnterScene may take a saved count from the scene parameter, and
        /// the toggles change it later.
        /// </summary>
        private int useDeckCount = 1;
        private List<CardSummaryDto> _cardList;

        #endregion

        #region public method

        public override IEnumerator OnEnterScene()
        {
            Main = this;
            yield return base.OnEnterScene();
            // Without a scene parameter the player is sent Home and entry stops.
            _sceneParam = (BattleDeckSelectSceneParam) SceneTransitionManager.currentSceneParam;
            if (_sceneParam == null)
            {
                SceneTransitionManager.GotoScene(SceneType.Home);
                yield break;
            }
            postParam = _sceneParam.postParam;

            // The saved deck count is used only after a stage clear and only when it is non-zero;
            // otherwise the default of one stays.
            if (_sceneParam.is_stage_clear && _sceneParam.use_deck_count != 0)
            {
                useDeckCount = _sceneParam.use_deck_count;
            }

            foreach (var toggle in _toggleList)
            {
                // The toggle at index useDeckCount - 1 starts on and the rest off; e.g. a count of
                // 2 turns on the second toggle.
                toggle.isOn = _toggleList.IndexOf(toggle) == useDeckCount - 1;
            }

            {
                // During the first quest-and-battle guide, the guide and tutorial character images
                // are downloaded and waited for here, so CoShowBattleGuideIfNeeded can later load
                // them directly.
                if (SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle) == (int)GuideStep.Start)
                {
                    for (var index = 0; index < 3; index++)
                    {
                        // The format's placeholder is filled 1-based, so loop indices 0 to 2 give
                        // image numbers 1 to 3.
                        TextureLoader.Default.RegisterDownloadInfo(string.Format(BattleDeckSelectGuideImagePathFormat, index + 1));
                    }

                    foreach (var path in _tutorialCharaImageNames)
                    {
                        TextureLoader.Default.RegisterDownloadInfo(path);
                    }
                    yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);
                }
            }
            
            var isConnectionSuccess = false;
            // A failed fetch ends entry here, before the view is initialised or any button gets a
            // listener.
            yield return GetAndRefresh(isSuccess_ => isConnectionSuccess = isSuccess_);
            if (!isConnectionSuccess)
            {
                yield break;
            }
            yield return _viewController.Init(_sceneParam);

            _startButton.onClick.AddListener(OnStartButtonClick);
            _skillCheckButton.onClick.AddListener(() =>
            {
                UpperViewManager.CreateAndShow<BattleDeckSelectSkillConfirmPopup>(pfLinkSkillConfirmPopup, UpperViewMode.Popup,
                                                                        UpperViewLayer.Popup).Init(_dto);
            });
            _battleTipsButton.onClick.AddListener(() =>
            {
                CommonPopupManager.Show(_dto.on_lose_popup);
            });
            // The tips button is hidden once the gauge animation reports the battle as cleared.
            _viewController.onGaugeAnimEnd = isClear => _battleTipsButton.gameObject.SetActive(!isClear);

            //初期呼び出し　チュートリアル情報の存在を確認する。
            StartCoroutine(CoShowBattleGuideIfNeeded());
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();
            // Reads _dto, which only a successful fetch during entry sets.
            if (_dto.popup_list != null)
            {
                yield return CommonPopupManager.ShowPopupListAndWait(_dto.popup_list);
            }
        }

        public override IEnumerator OnExitScene()
        {
            // Any running tutorial is ended and its objects destroyed, and any card-specify data
            // is deleted, before the scene is left.
            if (TutorialManager.isRunning)
            {
                yield return TutorialManager.EndTutorialAndWait();
                TutorialManager.DestroyAll();
            }

            if (UCardSpecifyParam.Exists())
            {
                UCardSpecifyParam.Instance.Delete();
            }
        }

        public void GotoFriendSelect()
        {
            SceneTransitionManager.GotoScene(SceneType.BattleFriendSelect, _sceneParam, TransitionType.BgChange);
        }

        #endregion

        #region private method

        /// <summary>
        /// Fetches battle info for postParam and redraws the screen from it. The callback gets the
        /// result before any redraw, and on failure nothing else is touched.
        /// </summary>
        private IEnumerator GetAndRefresh(System.Action<bool> resultCallback_)
        {
            var succeeded = false;

            if (UCardSpecifyParam.Exists())
            {
                UCardSpecifyParam.Instance.SetInSync();
            }

            yield return new BattleInfoApi(postParam).ConnectAndWait<BattleInfoDto>((suc, dto) =>
            {
                succeeded = suc;
                // _dto is replaced only on success, so a failed call keeps the data the scene was
                // set up with.
                if (suc)
                {
                    _dto = dto;
                }
                // Specify cards are applied whenever a response object with a list comes back,
                // whatever the success flag says.
                if (dto != null && dto.specify_card_list != null)
                {
                    UCardSpecifyParam.Instance.Set(dto.specify_card_list);
                }
            });

            resultCallback_?.Invoke(succeeded);
            if (!succeeded)
            {
                yield break;
            }

            // The card list is read again on every successful fetch so a re-run after a card-list
            // change sees fresh cards.
            _cardList = CardManager.UCardList;

            var loaded = false;
            TextureLoader.Default.LoadOrDownload(
                "/bg/body/" + _sceneParam.selectStage.MBattle.background_file_name,
                _bgImage,
                () => loaded = true);
            // Waits for the background load callback, so the child controllers below are fed only
            // after the background is in place.
            yield return new WaitUntil(() => loaded);

            // The view gets the new battle info before the deck set controller and toggles are
            // built from the same _dto.
            _viewController.onBattleInfoChange(_dto, useDeckCount);
            _deckSetController.Initialize(_cardList, _dto, _sceneParam.postParam.m_battle_id);
            SetToggleEvent(_dto.deck);
            Refresh();

            // The cooperator thumbnail is built only when a prefab is assigned, and is placed at a
            // fixed local position under the deck set controller.
            if (_cardThumbnail != null)
            {
                // The cooperator card is tagged with the chosen cooperator id so the long-tap
                // handler below can request that owner's card detail.
                _dto.cooperator_card.OwnerUid = _sceneParam.postParam.cooperator_id;
                var obj = Instantiate(_cardThumbnail, _deckSetController.transform);
                obj.transform.localPosition = new Vector3(283, 166);
                var smallThumb = obj.GetComponent<SmallThumbnailItemController>();
                smallThumb.DrawData(new ThumbnailDrawData(_dto.cooperator_card, .7f, DefaultThumbnailType.NotSet, new [] { false, true, true, false, false, true, false, false, true}),
                                     _dto.enemy.color.ToCardStatusType(), true);
                smallThumb.onClick.AddSingleListener(() =>
                {
                    BattleDeckSelectController.Main.GotoFriendSelect();
                });
                smallThumb.onLongTap.AddSingleListener(() =>
                {
                    // When the owner id is zero or negative no detail is requested.
                    if (_dto.cooperator_card.OwnerUid <= 0)
                    {
                        return;
                    }
                    var getApi = new FriendList.FriendCardDetailApi();
                    getApi.AddPostParameter(new FriendList.FriendCardDetailPostParameter(_dto.cooperator_card.OwnerUid, _dto.cooperator_card.card_number));
                    getApi.Connect<FriendList.FriendCardDetailDto>((suc, dto) =>
                    {
                        if (!suc)
                        {
                            return;
                        }
                        // When the battle info's specify params hold at least one positive value
                        // they replace the ones in the fetched detail; null or non-positive params
                        // leave the detail as fetched.
                        if (_dto.cooperator_card.specify_params != null)
                        {
                            if (_dto.cooperator_card.specify_params.Any(d => d > 0))
                            {
                                dto.card_detail.specify_params = _dto.cooperator_card.specify_params;
                            }
                        }
                        var popup = UpperViewManager.CreateAndShow<CardDetailController>(pfCardDetailPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                        popup.Initialize(dto.card_detail, false, null, true, _cardList);
                    });
                });
            }

            // The badge appears only when at least one skill is active, with the count as its
            // label.
            _lbSkillCount.text = _dto.ActiveSkillCount.ToString();
            _badgeLinkSkillCount.SetActive(_dto.ActiveSkillCount > 0);
            // Any active deck skill switches the count to yellow and the badge to the deck-skill
            // sprite; otherwise the text is white with the link-skill sprite.
            _lbSkillCount.color = _dto.ActiveDeckSkillCount > 0 ? "#F7F70B".ToColor() : Color.white;
            _badgeImage.sprite = _dto.ActiveDeckSkillCount > 0 ? _deckSkillBadge : _linkSkillBadge;
            // The listener is tied to this object and re-runs the fetch with no result callback,
            // so a card-list change redraws the screen.
            SingletonBehaviour<ContentsDataManager>.Instance.AddOnCardListChangedListener(gameObject, () =>
            {
                StartCoroutine(this.GetAndRefresh(null));
            });
        }

        /// <summary>
        /// Redraws everything that depends on useDeckCount and _dto; _toggleList and _deckList must
        /// hold at least as many entries as _dto.deck.
        /// </summary>
        private void Refresh()
        {
            // The SP display shows the deck count, which is also the SP cost.
            _sp.SetValueImmediate(useDeckCount);

            for (var i = 0; i < _enemyTypeIconList.Count; i++)
            {
                // The enum value minus one picks the icon; e.g. a color value of 1 shows index 0
                // and hides the rest, while a value of 0 shows none.
                _enemyTypeIconList[i].SetActive(i == (int) _dto.enemy.color - 1);
            }

            for (var i = 0; i < _myTypeIconList.Count; i++)
            {
                _myTypeIconList[i].SetActive(i == (int) _dto.enemy.color - 1);
            }

            SetDeckActive(useDeckCount);

            for (var i = 0; i < _dto.deck.Count; i++)
            {
                // Each toggle needs at least two Text children: the first one's parent shows while
                // the toggle is off, the second's while it is on.
                var texts = _toggleList[i].GetComponentsInChildren<Text>(true);
                texts[0].transform.parent.gameObject.SetActive(!_toggleList[i].isOn);
                texts[1].transform.parent.gameObject.SetActive(_toggleList[i].isOn);
            }

            for (var i = 0; i < _balloonList.Count; i++)
            {
                // Only the balloon at index useDeckCount - 2 plays; e.g. three decks plays balloon
                // 1, and one deck gives -1 so none plays.
                if (i != useDeckCount - 2)
                {
                    _balloonList[i].SetBool("IsPlaying", false);
                }
                else
                {
                    _balloonList[i].SetBool("IsPlaying", true);
                }
            }

            // The gray overlay covers the start button while any used deck still has an empty
            // slot.
            _startButtonGrayObject.SetActive(!IsCardSet());
        }
        

        /// <summary>
        /// The checks run in order, card shortage first and SP second, and each one returns before
        /// any scene change.
        /// </summary>
        private void OnStartButtonClick()
        {
            if (!IsCardSet())
            {
                AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("alert_popup_title"),
                                              SingletonBehaviour<ExternalTextController>.Instance.GetText("battle_card_shortage_popup_caption"),
                                              null, layer: UpperViewLayer.Alert);
                return;
            }

            // When current SP is below the cost, the SP recovery dialog opens instead of starting.
            if (SingletonBehaviour<ContentsDataManager>.Instance.playerData.sp.current < SpCost)
            {
                var recoveryItemDialogObj =
                    UpperViewManager.CreateAndShow(_recoveryItemDialogPrefab, UpperViewMode.Modal, UpperViewLayer.Popup);
                var recoveryItemDialog =
                    recoveryItemDialogObj.GetComponent<Common.RecoveryItemDialog>();
                recoveryItemDialog.Initialize(Common.RecoveryItemDialog.Mode.SP,
                                              ItemManager.UItemList,
                                              Common.RecoveryItemDialog.Tab.Invalid);
                return;
            }

            // The last played place is recorded for every battle except festival battles.
            if (!_sceneParam.selectStage.IsFesBattle)
            {
                LastPlayedPlace.Set(_sceneParam.selectStage.area.m_area_stage_id, PlaceType.Battle, _sceneParam.selectStage.m_battle_id);
            }

            // The play scene gets selectStage.stage_id as its battle id, plus the chosen deck
            // count, the cooperator and the fetched battle info.
            SceneTransitionManager.GotoScene(_viewController.sceneType, new BattlePlaySceneParam()
            {
                selectStage = _sceneParam.selectStage,
                postParam = new BattlePlayPostParameter() { m_battle_id = _sceneParam.selectStage.stage_id, cooperator_id = _sceneParam.postParam.cooperator_id, use_deck_count = useDeckCount },
                battleInfo = _dto,
                isClear = _viewController.isClear,
                is_stage_clear = _viewController.isStageClear,
            },
            transition: TransitionType.FadeBlack);
        }

        /// <summary>
        /// Binds a toggle for each deck in the response; RemoveAllListeners keeps repeated
        /// GetAndRefresh runs from stacking handlers.
        /// </summary>
        private void SetToggleEvent(List<BattleDeckDto> deckList)
        {
            for (var i = 0; i < deckList.Count; i++)
            {
                var tmpIndex = i;
                _toggleList[i].onValueChanged.RemoveAllListeners();
                _toggleList[i].onValueChanged.AddListener(isOn =>
                {
                    // The count is written before the isOn check, so an off event also changes it;
                    // only an on event redraws and notifies the view.
                    useDeckCount = tmpIndex + 1;
                    if (isOn)
                    {
                        Refresh();
                        _viewController.onBattleInfoChange(_dto, useDeckCount);
                    }
                });
            }
        }

        /// <summary>
        /// 設定されているカードの枚数と、選択されているデッキ数が一致しているか判定する
        /// 使用するデッキ分すべてにカードが設定されている場合はtrue
        /// </summary>
        /// <returns>設定されているカードの枚数とデッキ数が一致しているか</returns>
        private bool IsCardSet()
        {
            // Decks beyond useDeckCount are not checked, and _dto.deck must hold at least
            // useDeckCount decks; e.g. two decks in use with a null slot in deck 1 gives false
            // even when deck 0 is full.
            var result = true;
            for (var i = 0; i < useDeckCount; i++)
            {
                var deck = _dto.deck[i];
                result = result && !deck.card_list.Contains(null);
            }
            return result;
        }

        /// <summary>
        /// The parameter hides the field of the same name, so the tint follows the value passed in.
        /// </summary>
        private void SetDeckActive(int useDeckCount)
        {
            for (var i = 0; i < _dto.deck.Count; i++)
            {
                var deck = _dto.deck[i];

                foreach (var g in _deckList[i].GetComponentsInChildren<Graphic>(true))
                {
                    if (g.GetType() != typeof(Text))
                    {
                        // Non-text graphics of decks in use are white and the rest gray; e.g. with
                        // 2 decks in use, decks 0 and 1 are white and deck 2 is gray.
                        g.color = i < useDeckCount ? Color.white : Color.gray;
                    }
                    else
                    {
                        g.color = i <= useDeckCount ? Color.yellow : new Color(0.5f, 0.5f, 0f);
                    }
                }
            }
        }
        /// <summary>
        /// ユーザーデータを監視し、チュートリアル中なら　解説メッセージを表示する。
        /// </summary>
        private IEnumerator CoShowBattleGuideIfNeeded()
        {
            Debug.LogWarning("政府要請ガイド");
            Debug.LogWarning($"現ガイド番号: {SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle)}");
            //現在のguideStepが為朝のクエスト・戦闘に於けるチュートリアルのステップでない時は関数を実行しない。
            if (SingletonBehaviour<ContentsDataManager>.Instance.UserData.GetGuideStep(GuideType.FirstQuestAndBattle) != (int)GuideStep.Start)
            {
                yield break;
            }

            // Reached only while the first quest-and-battle guide is at its start step, which is
            // the same condition under which OnEnterScene downloaded the images loaded below.
            TutorialManager.StartTutorial();
            TutorialManager.ShowOverlay();

            // The deck is filled automatically so the tutorial can go on to the start button
            // without manual editing.
            _deckSetController.EditDeckAutomatically(true);

            // These loads return textures directly, relying on the download finished during entry.
            var guideTextures = new Texture[3];
            for (var index = 0; index < 3; index++)
            {
                guideTextures[index] =
                    TextureLoader.Default.Load(string.Format(BattleDeckSelectGuideImagePathFormat, index + 1));
            }

            var charaTex = new System.Collections.Generic.List<Texture2D>();

            foreach (var path in _tutorialCharaImageNames)
            {
                charaTex.Add(TextureLoader.Default.Load(path));
            }

            // Six messages run in order: guide images 0 to 2 appear on the second, third and
            // fifth, and each character image covers two consecutive messages.
            yield return TutorialManager.ShowMessageAndWait(new TutorialMessageInfo(
                                                                SingletonBehaviour<ExternalTextController>.Instance.GetText(
                                                                    "battle_guide_4"),
                                                                Vector2.zero, charaImage: charaTex[0]),
                                                            new TutorialMessageInfo(
                                                                SingletonBehaviour<ExternalTextController>.Instance.GetText(
                                                                    "battle_guide_5"),
                                                                Vector2.zero, guideTextures[0], charaTex[0]),
                                                            new TutorialMessageInfo(
                                                                SingletonBehaviour<ExternalTextController>.Instance.GetText(
                                                                    "battle_guide_6"),
                                                                Vector2.zero, guideTextures[1], charaTex[1]),
                                                            new TutorialMessageInfo(
                                                                SingletonBehaviour<ExternalTextController>.Instance.GetText(
                                                                    "battle_guide_7"),
                                                                Vector2.zero, charaImage: charaTex[1]),
                                                            new TutorialMessageInfo(
                                                                SingletonBehaviour<ExternalTextController>.Instance.GetText(
                                                                    "battle_guide_8"),
                                                                Vector2.zero, guideTextures[2], charaTex[2]),
                                                            new TutorialMessageInfo(
                                                                SingletonBehaviour<ExternalTextController>.Instance.GetText(
                                                                    "battle_guide_9"),
                                                                Vector2.zero, charaImage: charaTex[2]));

            yield return TutorialManager.HideMessageAndWait();
            var pos = TransformUtil.GetRelativePositionFromCanvas(_startButton.transform);
            // The focus box is padded by 40 in each dimension; e.g. a 200 x 80 button gives a 240
            // x 120 focus.
            var size = _startButton.GetComponent<RectTransform>().sizeDelta + 40 * Vector2.one;
            var rect = new Rect(pos.x - size.x * .5f, pos.y + size.y * .5f, size.x, size.y);
            TutorialManager.ShowFocus(pos, size, TutorialFocusShape.Rectangle);
            // The arrow sits slightly right of and above the button centre and points down at it.
            TutorialManager.ShowArrow(new Vector2(pos.x + 10, pos.y + 32), TutorialArrowDirection.Down);
            // The coroutine ends once the start button is focused, pointed at and lifted; it does
            // not wait for a press.
            TutorialManager.LiftUpObject(_startButton.gameObject);
        }
        #endregion
        #region チュートリアルで使用する解説用画像パス

        /// <summary>
        /// Shared by the download in OnEnterScene and the load in CoShowBattleGuideIfNeeded; the
        /// guide reads indices 0 to 2, so at least three entries are required.
        /// </summary>
        private readonly string[] _tutorialCharaImageNames =
        {
            "tutorial/chara/tutorial_chara_nn00ad.png",
            "tutorial/chara/tutorial_chara_nn00aa.png",
            "tutorial/chara/tutorial_chara_nn00ac.png",
        };
        
        #endregion
    }
}
