/*
 * Drives the event top screen. OnEnterScene reads the SceneParam left by SceneTransitionManager
 * and fetches the event data into _dto through FesTopApiConnectHelper. It then loads the
 * background, wires the buttons in AddListeners and fills the labels in SetLabels. After that it
 * sets up the battle button, quest button, ranking panel, banners and quest balloon from the same
 * _dto. All later handlers read _dto, including the popup list in OnAppearScene, so a failed fetch
 * ends entry early with nothing wired. Buttons lead to the shop, the ranking tabs, the event
 * overview or a quest start, and the special button runs a URL scheme and shows an owned item
 * count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;

namespace Quaritro.EventTop
{
    /// <summary>
    /// イベント上位画面
    /// </summary>
    public class EventTopSceneController : SceneControllerBase
    {
        [Header("ボタン")]
        [SerializeField]
        private Button pbPointRewards;

        [SerializeField]
        private Button pbRanking;

        [SerializeField]
        private Button pbSummary;

        [SerializeField]
        private Button pbHowToPlay;

        [SerializeField]
        private Button pbQuest;

        [SerializeField]
        private Quaritro.Battle.FesBattleButtonController pbBattleButtonController;

        [SerializeField]
        private Button _pbGem;

        [Header("Label")]
        [SerializeField]
        private Text _lbPoint;
        [SerializeField]
        private Text _lbGem;
        [SerializeField]
        private Text _lbTotalEventPoint;
        [SerializeField]
        private Text _lbBonusLessPoint;
        [SerializeField]
        private Text _lbCurrentRanking;
        [SerializeField]
        private Text _lbBattleRemainTime;
        [SerializeField]
        private Text _lbEndDate;
        [SerializeField]
        private Text _lbEndTime;
        [SerializeField]
        private GameObject _goWithinPeriod;
        [SerializeField]
        private GameObject _goOutsidePeriod;

        [Header("Image")]
        [SerializeField]
        private Quaritro.Common.BonusIcon _bonusIcon;

        [SerializeField]
        private GameObject _goQuestBtnImgEnable;

        [SerializeField]
        private GameObject _goQuestBtnImgDisable;

        [Header("Popup")]
        [SerializeField]
        private Quaritro.Tutorial.TutorialPopup _helpPopup;

        [SerializeField]
        private GameObject _buttonBalloonGroup;

        [SerializeField]
        private RawImage _buttonBalloonImage;

        [SerializeField]
        private Text _buttonBalloonText;

        [SerializeField]
        private Text _specialButtonLabel;

        [SerializeField]
        private Button _specialButton;

        [SerializeField]
        private List<Quaritro.UI.LpSpGaugeController> _staminaGaugeList;

        [SerializeField]
        private GameObject _rankingPanel;

        [SerializeField]
        private Quaritro.Common.FlickBannerView _flickBannerView;

        [SerializeField]
        private Quaritro.Quest.QuestStartButtonBalloonController _balloonController;

        /// <summary>
        /// Response from the event top API. It stays null until the fetch in OnEnterScene sets it,
        /// and every button handler and label method reads it.
        /// </summary>
        Quaritro.Fes.FesTopDto _dto;

        /// <summary>
        /// Remaining battle time in seconds, which RefreshEventBattleButton reduces by the frame
        /// delta.
        /// </summary>
        double _battleRemainSecond;

        /// <summary>
        /// Passed in by the scene that opens this one: isRevival selects revival event data, hides
        /// the ranking panel and leaves the rank label untouched.
        /// </summary>
        public class SceneParam
        {
            public int MFesId { get; set; }
            public bool isRevival { get; set; }
        }

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // With no param there is no event id to fetch, so entry stops right after leaving for
            // Home.
            if (SceneTransitionManager.currentSceneParam == null)
            {
                // ホーム画面に戻すことで強制的に最新化する
                SceneTransitionManager.GotoScene(SceneType.Home);
                yield break;
            }

            var param = (SceneParam)SceneTransitionManager.currentSceneParam;
            SingletonBehaviour<ContentsDataManager>.Instance.CacheMFesDataIfNull(param.MFesId, param.isRevival);

            var succeeded = false;
            // The helper reports through a callback, so the result and DTO are copied into locals;
            // on failure nothing below runs and no button is wired.
            yield return Quaritro.Fes.FesTopApiConnectHelper.ConnectAndWait(param.MFesId, param.isRevival, (bool suc, Quaritro.Fes.FesTopDto dto) =>
            {
                succeeded = suc;
                _dto = dto;
            });

            if (!succeeded)
            {
                yield break;
            }

            // The event id is padded to two digits, so id 7 loads "fes/Bg_Event_07.png". First
            // throws if no SpriteRenderer named Background exists.
            yield return BackgroundImageManager.Instance.DownloadAndSetBackground(string.Format("fes/Bg_Event_{0:D2}.png", param.MFesId), FindObjectsOfType<SpriteRenderer>().First(sr => sr.gameObject.name == "Background"));

            // Both calls read _dto, so they come after the fetch succeeds.
            AddListeners();
            SetLabels(param.isRevival);

            Quaritro.Common.NavigationController.Instance.SetBackButtonCallback(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.Home, transition: TransitionType.FadeBlack);
            });

            // No active battle hides the button, and a battle with an end date shows it. A battle
            // with no end date leaves the button as it is.
            var eventBattleInfo = _dto.fes_status.active_battle;
            if (eventBattleInfo == null)
            {
                pbBattleButtonController.Hide();
            }
            else if (eventBattleInfo.limit_end_date.HasValue)
            {
                var endDate = _dto.fes_status.active_battle.limit_end_date.Value;
                var battleId = _dto.fes_status.active_battle.m_battle_id;

                pbBattleButtonController.SetBattleButton(battleId, endDate, new Quaritro.Battle.ActiveEffectInfo()
                {
                    is_active_effect = _dto.fes_status.active_battle.is_active_effect,
                    label_text = _dto.fes_status.active_battle.label_text
                });
                pbBattleButtonController.Show();
            }

            // Comes after the battle block so that outside the period the battle button stays
            // hidden even if it was just shown. SetLabels switches the period panels only when the
            // event is in period.
            if (!_dto.fes_info.IsInPeriod())
            {
                pbQuest.interactable = false;
                _goQuestBtnImgEnable.SetActive(false);
                _goQuestBtnImgDisable.SetActive(true);

                pbBattleButtonController.Hide();
                _goOutsidePeriod.SetActive(true);
                _goWithinPeriod.SetActive(false);
            }

            // Each stamina gauge refreshes the gem label from ItemManager when it recovers.
            _staminaGaugeList.ForEach(gauge =>
            {
                gauge.onRecover = () =>
                {
                    _lbGem.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.gem_count);
                };
            });

            // Revival events have no ranking, so the panel is shown only for normal events.
            _rankingPanel.SetActive(!param.isRevival);

            // フリックバナーの表示、非表示切り替え
            var isExsitsBanner = _dto.banner_list != null && _dto.banner_list.Count > 0;
            _flickBannerView.gameObject.SetActive(isExsitsBanner);
            if (isExsitsBanner)
            {
                _flickBannerView.SetItemList(_dto.banner_list);
            }

            // クエスト開始ボタン吹き出しの表示、非表示切り替え
            var isBalloonActive = _dto.fes_info.quest_button_info != null;
            _balloonController.gameObject.SetActive(isBalloonActive);
            if (isBalloonActive)
            {
                // The callback ignores waitSeconds and just hides the balloon.
                _balloonController.SetInfo(_dto.fes_info.quest_button_info, (waitSeconds) => _balloonController.gameObject.SetActive(false));
            }
        }

        public override IEnumerator OnAppearScene()
        {
            yield return base.OnAppearScene();

            // Started without being awaited; the null-conditional passes null when no data was
            // fetched.
            StartCoroutine(CommonPopupManager.ShowPopupListAndWait(_dto?.popup_list));
        }

        private void Update()
        {
        }

        private void AddListeners()
        {
            _pbGem.onClick.AddSingleListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.ShopList, new Quaritro.Shop.ShopListSceneParams(Quaritro.Shop.ShopDisplayType.charge_gem), TransitionType.BgChange);
            });

            pbPointRewards.onClick.AddSingleListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.EventRanking, new Quaritro.EventRanking.SceneParam(Quaritro.EventRanking.TabType.PointBonus), TransitionType.BgChange);
            });

            pbRanking.onClick.AddSingleListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.EventRanking, new Quaritro.EventRanking.SceneParam(Quaritro.EventRanking.TabType.Ranking), TransitionType.BgChange);
            });

            pbSummary.onClick.AddSingleListener(() =>
            {
                // Passes both the event id and the revival event id on to the overview scene.
                SceneTransitionManager.GotoScene(SceneType.EventOverview, new EventOverviewSceneController.SceneParam
                {
                    MFesId = _dto.fes_info.m_fes_id,
                    RevivalFesId = _dto.fes_info.m_revival_fes_id
                }, TransitionType.BgChange);
            });

            pbHowToPlay.onClick.AddSingleListener(() =>
            {
                // A null or empty image list is reported and no popup opens. A list with only null
                // or empty paths skips them all and still opens the popup with no pages.
                if (_dto.fes_info.help_image_list == null || !_dto.fes_info.help_image_list.Any())
                {
                    ErrorReportApi.SendClientErrorReport("image list is empty, so could not open help popup.");
                    return;
                }

                var dataList = new List<Quaritro.Tutorial.TutorialPopupData>();
                foreach (var imagePath in _dto.fes_info.help_image_list)
                {
                    if (String.IsNullOrEmpty(imagePath))
                    {
                        continue;
                    }

                    dataList.Add(new Quaritro.Tutorial.TutorialPopupData(imagePath));
                }

                var helpPopup = UpperViewManager.CreateAndShow<Quaritro.Tutorial.TutorialPopup>(_helpPopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                helpPopup.tutorialPopupListerView.SetItemList(dataList);

                // Clears earlier handlers first so that only this one destroys the popup on close.
                helpPopup.onTapCloseButton.RemoveAllListeners();
                helpPopup.onTapCloseButton.AddListener(() =>
                {
                    UpperViewManager.HideAndDestroy(helpPopup.gameObject);
                });
            });

            pbQuest.onClick.AddSingleListener(() =>
            {
                StartCoroutine(QuestStartUtil.StartQuest(_dto.fes_info.m_fes_id));
            });

            // Without special button info the button is hidden and its balloon left as it is.
            if (_dto.fes_info.special_button_info == null)
            {
                _specialButton.gameObject.SetActive(false);
            }
            else
            {
                // スペシャル動線
                _specialButton.gameObject.SetActive(true);
                _specialButtonLabel.text = _dto.fes_info.special_button_info.button_text;
                // RemoveAllListeners before AddListener keeps one handler on the button even if
                // AddListeners runs again.
                _specialButton.onClick.RemoveAllListeners();
                _specialButton.onClick.AddListener(() =>
                {
                    // url_scheme is read when the button is tapped, not when it is wired.
                    if (String.IsNullOrEmpty(_dto.fes_info.special_button_info.url_scheme))
                    {
                        ErrorReportApi.SendClientErrorReport("url scheme is empty, so could execute query.");
                        return;
                    }

                    // After the scheme runs, only the exchange shop popup type refreshes the owned
                    // count, since the player may have spent items there.
                    UrlSchemeController.ActionUrlScheme(_dto.fes_info.special_button_info.url_scheme, (UrlSchemeController.LinkType linkType) =>
                    {
                        switch (linkType)
                        {
                            // ガチャ券交換商店のみアイテムの所持数を更新するので、画面遷移の場合は何もしない
                            case UrlSchemeController.LinkType.shopExchangePopup:
                                DisplaySpecialButtonItem();
                                break;
                        }
                    });
                });

                // An item id of 0 or less means no item, so the count balloon is hidden; any
                // positive id draws it.
                if (_dto.fes_info.special_button_info.m_item_id <= 0)
                {
                    // アイテムIDが指定されていなければインジケータを非表示にする
                    _buttonBalloonGroup.gameObject.SetActive(false);
                }
                else
                {
                    DisplaySpecialButtonItem();
                }
            }
        }

        private void SetLabels(bool isRevival)
        {
            _lbPoint.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.point_count);

            _lbGem.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.gem_count);

            var externalText = SingletonBehaviour<ExternalTextController>.Instance;
            _lbTotalEventPoint.text = String.Format(externalText.GetText("event_ranking_point_bonus_point"), StringUtil.CreateCommaSeparatedNumber(_dto.fes_status.fes_point));

            // Revival events leave the rank label untouched. Otherwise 0 points reads as unranked,
            // and points with a rank of 0 or less read as still being totalled. With points and
            // rank 35, the rank text is formatted with "35".
            if (!isRevival)
            {
                if (_dto.fes_status.fes_point <= 0)
                {
                    _lbCurrentRanking.text = externalText.GetText("event_ranking_unranked_text");
                }
                else if (_dto.fes_status.fes_rank <= 0)
                {
                    _lbCurrentRanking.text = externalText.GetText("event_top_ranking_in_aggregate");
                }
                else
                {
                    _lbCurrentRanking.text = String.Format(externalText.GetText("event_ranking_ranking_bonus_ranking"), StringUtil.CreateCommaSeparatedNumber(_dto.fes_status.fes_rank));
                }
            }

            if (_dto.fes_info.play_end_date.HasValue)
            {
                var playEndDate = _dto.fes_info.play_end_date.Value;
                // The date shows as two-digit year, month and day, and the time uses a format
                // string from external text.
                _lbEndDate.text = playEndDate.ToString("yy/MM/dd");
                _lbEndTime.text = playEndDate.ToString(externalText.GetText("event_play_end_time"));
            }

            // In period, shows the points left to the next bonus, switches on the in-period panel
            // and draws the next bonus icon.
            if (_dto.fes_info.IsInPeriod())
            {
                _lbBonusLessPoint.text = String.Format(externalText.GetText("event_ranking_point_bonus_point"), StringUtil.CreateCommaSeparatedNumber(_dto.fes_status.next_bonus.less_point));
                _goOutsidePeriod.SetActive(false);
                _goWithinPeriod.SetActive(true);

                StartCoroutine(_bonusIcon.DrawData(_dto.fes_status.next_bonus.FesPointBonus));
            }
        }

        /// <summary>
        /// Works out the time left as _battleRemainSecond minus this frame's Time.deltaTime. At 0
        /// or below it hides the label's parent object and the battle button. Otherwise it passes
        /// whole seconds, so 10.48 becomes 10.
        /// </summary>
        private void RefreshEventBattleButton()
        {
            var remainSeconds = _battleRemainSecond - Time.deltaTime;
            if (remainSeconds <= 0)
            {
                var lbText = _lbBattleRemainTime.transform.parent.gameObject;
                lbText.SetActive(false);

                pbBattleButtonController.Hide();
                return;
            }

            _lbBattleRemainTime.text = StringUtil.FormatRemainingSeconds((int)remainSeconds);
        }

        /// <summary>
        /// Sets the count text with the owned count of the special item, then hides the image until
        /// its texture arrives. The callback skips a null texture and an image that has already
        /// been destroyed.
        /// </summary>
        private void DisplaySpecialButtonItem()
        {
            var itemId = _dto.fes_info.special_button_info.m_item_id;

            _buttonBalloonText.text = String.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("event_top_special_item_count"), ItemManager.CountOwnItems(new int[] { itemId }));
            _buttonBalloonImage.gameObject.SetActive(false);
            RALDATOR.ResourceLoader.TextureLoader.Item.LoadOrDownload(itemId, (Texture2D texture) =>
            {
                if (texture == null || _buttonBalloonImage == null)
                {
                    return;
                }

                _buttonBalloonImage.texture = texture;
                _buttonBalloonImage.gameObject.SetActive(true);
            });
        }
    }
}
