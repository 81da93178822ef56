/*
 * Builds the event overview scene from one server request. It reads SceneParam, fetches the
 * overview into _dto, and picks the title and description for a revival, previous or normal event.
 * Next it registers the banner and target card textures, waits for one batched download, and fills
 * the banner, appeal cards, sorted target card strip and labels. The back, prologue and revive
 * buttons all read _dto from their callbacks. Confirming the revival popup calls
 * ExecuteRevivalEventPlayApi, which moves to the event top only after the server accepts the play.
 */
using Quaritro.Card;
using Quaritro.Fes;
using Quaritro.Common;
using Quaritro.Story.Events;
using Quaritro.Model;
using Quaritro.RevivalEvent;
using Quaritro.RevivalList;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.EventTop
{
    public class EventOverviewSceneController : SceneControllerBase
    {
        [SerializeField, Header("Label")]
        private Text _eventStoryLine;
        [SerializeField]
        private Text _lbEndDate;
        [SerializeField]
        private Text _lbEndTime;
        [SerializeField]
        private GameObject _endDateTextGroup;
        [SerializeField]
        private RectTransform _cardLayout;
        [SerializeField]
        private GameObject _specifyCard;
        [SerializeField]
        private ScrollRect _scrollRect;
        [SerializeField, Header("Image")]
        private RawImage _eventBanner;
        [SerializeField]
        private List<CardImageController> _rewardCard;
        [SerializeField]
        private List<Button> _prologueButton;
        [SerializeField]
        private Button _reviveButton;
        [SerializeField]
        private GameObject _reviveButtonGrayObject;
        [SerializeField]
        private RevivalEventConfirmPopupController _revivePopup;
        [SerializeField]
        private GameObject _normalEventButtonGroup;
        [SerializeField]
        private GameObject _revivalEventButtonGroup;

        // データ
        FesOverviewDto _dto;
        /// <summary>
        /// Holds the fes id from the scene parameter; it is used only for the overview request.
        /// </summary>
        int _mFesId;
        private Texture _cardTexture;

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            // 前画面から渡された情報
            var p = (SceneParam)SceneTransitionManager.currentSceneParam;
            // Without a parameter there is no event to show, so the player is sent home, as
            // EventTopSceneController does.
            if (p == null)
            {
                SceneTransitionManager.GotoScene(SceneType.Home);
                yield break;
            }
            _mFesId = p.MFesId;

            //詳細取得
            var succeeded = false;
            // The callback keeps both the result and the dto. When it fails, the coroutine ends
            // before any UI or button is set up.
            yield return new FesOverviewApi(_mFesId, p.RevivalFesId).ConnectAndWait<FesOverviewDto>((suc, dto) =>
            {
                succeeded = suc;
                _dto = dto;
            });
            if (!succeeded)
            {
                yield break;
            }

            // Revival takes priority over is_previous, and only the revival title also gets a help
            // button.
            if (p.IsRevival)
            {
                NavigationController.Instance.SetTitle(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_title_EventOverview_overview_revival"));
                NavigationController.Instance.SetDescription(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_descriotion_EventOverview_revival"));
                NavigationController.Instance.SetHelpButtonCallback(() =>
                {
                    string url = "/webview/page/help";
                    var args = new Dictionary<string, string>() { { "hash", SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_help_id_RevivalEventOverview") } };
                    WebviewPopupManager.Show(url, args, SingletonBehaviour<ExternalTextController>.Instance.GetText("how_to_play"), true);
                });
            }
            else if (_dto.fesOverviewData.is_previous == 1)
            {
                NavigationController.Instance.SetTitle(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_title_EventOverview_previous"));
                NavigationController.Instance.SetDescription(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_descriotion_EventPrevious"));
            }
            else
            {
                NavigationController.Instance.SetTitle(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_title_EventOverview_overview"));
                NavigationController.Instance.SetDescription(SingletonBehaviour<ExternalTextController>.Instance.GetText("scene_descriotion_EventOverview"));
            }

            //バナー画像
            TextureLoader.Default.RegisterDownloadInfo(_dto.fesOverviewData.bannerPath);

            //CMカード画像
            {
                int i = 0;
                // Pairs each appeal card id with the _rewardCard slot at the same position and
                // starts loading its part image.
                foreach (var cardId in _dto.appeal_card_id_list)
                {
                    StartCoroutine(_rewardCard[i].DownloadPartsImage(new CardSummaryDto { m_card_id = cardId }, false));
                    i++;
                }
            }

            //対象カード覧の画像
            foreach (var data in _dto.specify_card_list)
            {
                // Builds the body image path from the card id; for example, id 1001 gives
                // "/card/body/card_1001.png".
                TextureLoader.Default.RegisterDownloadInfo("/card/body/card_" + data.m_card_id + ".png");
            }

            // Waits for everything registered above to download as one batch, so the banner and
            // card bodies are ready before they are loaded below.
            yield return ResourceDownloader.StartDownloadAndWait(true, ResourceDownloader.LoadingResourceViewType.Default);

            TextureLoader.Default.LoadOrDownload(_dto.fesOverviewData.bannerPath, tex =>
            {
                _eventBanner.texture = tex;
                _eventBanner.enabled = true;
            });

            //CMカードイラスト
            for (var i = 0; i < _dto.appeal_card_id_list.Count(); i++)
            {
                var id = _dto.appeal_card_id_list[i];
                var card = MasterDataRepository.card.FindOne(id);
                // Ids missing from card master data are skipped, so their slots are not shown
                // here.
                if (card == null)
                {
                    continue;
                }

                _rewardCard[i].ShowCardImage(new CardSummaryDto { m_card_id = card.m_card_id }, false);
                _rewardCard[i].gameObject.SetActive(true);
            }


            //対象カード
            var cardList = new List<MCard>();
            foreach (var data in _dto.specify_card_list)
            {
                var mCard = MasterDataRepository.card.FindOne(data.m_card_id);
                // The server sends the icon type as a name. It replaces the card's value only when
                // it names a defined CardSpecifyType member (case-sensitive); otherwise the master
                // value stays.
                if(Enum.IsDefined(typeof(Quaritro.Card.CardSpecifyType), data.specify_icon_type))
                {
                    mCard.specify_icon_type = (Card.CardSpecifyType)Enum.Parse(typeof(Quaritro.Card.CardSpecifyType), data.specify_icon_type);
                }
                cardList.Add(mCard);
            }
            // LINQ's OrderBy is stable, so the second sort sets the final order and the rarity
            // order survives only among ties. For example, (rare 3, icon 1), (rare 5, icon 1) and
            // (rare 4, icon 2) end up as icon 2 first, then rare 5, then rare 3.
            var specifyCard = cardList.OrderByDescending(d => (int)d.rare).OrderByDescending(d => (int)d.specify_icon_type).ToList();

            foreach (var card in specifyCard)
            {
                // Each thumbnail is a clone of the _specifyCard template placed under _cardLayout.
                var go = Instantiate(_specifyCard, _cardLayout);
                var controller = go.GetComponent<SmallThumbnailItemController>();
                controller.DrawData(new ThumbnailDrawData { m_card_id = card.m_card_id,
                    scale = 0.7f, default_image_type = Card.DefaultThumbnailType.NoImage,
                    display_limit_break_flag = false, specify_icon_type = card.specify_icon_type }, CardStatusType.none);
            }
            

            var _thumbRectTransform = _specifyCard.GetComponent<RectTransform>();
            // Estimates the strip width from the template width at the same 0.7 scale. For
            // example, 200 × 0.7 × 10 cards = 1400; a 1000-wide scroll view is then narrower, so
            // the strip gets Elastic scrolling, while a strip that fits is Clamped.
            var parentSize = (_thumbRectTransform.rect.width * 0.7f) * specifyCard.Count;
            var _scrollRectTransform = _scrollRect.GetComponent<RectTransform>();
            var scrollSize = _scrollRectTransform.rect.width;
            if(scrollSize >= parentSize)
            {
                _scrollRect.movementType = ScrollRect.MovementType.Clamped;
            }
            else
            {
                _scrollRect.movementType = ScrollRect.MovementType.Elastic;
            }

            SetLabels();

            // True only for a revival whose response includes play popup info. It decides both the
            // back target and which button group is shown.
            var willBeRevived = p.IsRevival && _dto.play_popup_info != null;
            NavigationController.Instance.SetBackButtonCallback(() =>
            {
                if (willBeRevived)
                {
                    // Returns to the revival list for the year of the event's start date, which
                    // must have a value.
                    var year = MasterDataRepository.fes.FindOne(_dto.fesOverviewData.fesId).start_date.Value.Year;
                    SceneTransitionManager.GotoScene(SceneType.RevivalList, new RevivalListController.SceneParam(year), TransitionType.BgChange);
                }
                else
                {
                    SceneTransitionManager.BackScene(TransitionType.BgChange);
                }
            });

            foreach (var prologueButton in _prologueButton)
            {
                // When the prologue is closed, the buttons are disabled and their text is set to
                // white.
                prologueButton.interactable = _dto.fesOverviewData.is_open_prologue;
                if (!_dto.fesOverviewData.is_open_prologue)
                {
                    prologueButton.GetComponentInChildren<Text>().color = Color.white;
                }
                
                prologueButton.onClick.AddSingleListener(() =>
                {
                    // Finds the first sub story route tied to this event; 0 is passed when there
                    // is none.
                    var route = MasterDataRepository.subStoryRoute.FindAll().FirstOrDefault(x => x.m_fes_id == _dto.fesOverviewData.fesId);

                    //前日譚
                    var eventSelectParam = new StorySelectParam(route == null ? 0 : route.m_sub_story_route_id);
                    SceneTransitionManager.GotoScene(SceneType.StorySelect, eventSelectParam, TransitionType.FadeBlack);

                });
            }

            //復刻イベント時のみ
            if (p.IsRevival && _dto.revival_fes_status != null)
            {
                // A cleared revival shows the gray overlay, and a click then only shows an alert
                // without starting play.
                _reviveButtonGrayObject.SetActive(_dto.revival_fes_status.is_clear);
                _reviveButton.onClick.AddSingleListener(() =>
                {
                    if (_dto.revival_fes_status.is_clear)
                    {
                        AlertManager.ShowConfirmAlert(SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("event_overview_cleared_popup_message_label"), null);
                        return;
                    }

                    // Opens the confirmation popup built from the _revivePopup prefab; confirming
                    // it starts the play request.
                    Action showRevivePopup = () =>
                    {
                        var controller = UpperViewManager.CreateAndShow<RevivalEventConfirmPopupController>(_revivePopup, UpperViewMode.Popup, UpperViewLayer.Popup);
                        controller.DrawData(_dto, () =>
                        {
                            StartCoroutine(ExecuteRevivalEventPlayApi());
                        });
                    };

                    // The cost check is skipped during a campaign term. For example, owning 1 when
                    // 3 are needed offers the shortfall of 2 together with the cost's own button.
                    var haveCount = ItemManager.CountOwnItems(_dto.play_popup_info.play_cost_info.cost_id);
                    var costCount = _dto.play_popup_info.play_cost_info.cost_count;
                    if (!_dto.play_popup_info.is_campaign_term && haveCount < costCount)
                    {
                        AlertManager.ShowYesNoAlert(
                            SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                            string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("event_overview_shortage_popup_message_label"), costCount - haveCount),
                            _dto.play_popup_info.play_cost_info.button_text, SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_close"),
                            isYes =>
                            {
                                if (!isYes) return;

                                UrlSchemeController.ActionUrlScheme(
                                    _dto.play_popup_info.play_cost_info.url_scheme,
                                    linkType =>
                                    {
                                        // Continues only when the shop exchange popup was used and
                                        // the player now holds enough items; any other link type,
                                        // or still too few items, does nothing more.
                                        if (linkType != UrlSchemeController.LinkType.shopExchangePopup) return;
                                        if (ItemManager.CountOwnItems(_dto.play_popup_info.play_cost_info.cost_id) < costCount) return;
                                        showRevivePopup();
                                    });

                            });
                    }
                    else
                    {
                        showRevivePopup();
                    }
                });
            }

            // The end date group is hidden for revivals, and exactly one of the two button groups
            // is shown.
            _endDateTextGroup.SetActive(!p.IsRevival);
            _normalEventButtonGroup.SetActive(!willBeRevived);
            _revivalEventButtonGroup.SetActive(willBeRevived);
        }

        void SetLabels()
        {
            // Both labels keep their existing text when there is no play end date; the time is
            // shown in 24-hour form.
            if(_dto.fesOverviewData.play_end_date != null)
            {
                string date = _dto.fes_overview.play_end_date.Value.ToString("yyyy/MM/dd");
                string time = _dto.fes_overview.play_end_date.Value.ToString("HH:mm");
                _lbEndDate.text = date;
                _lbEndTime.text = time;    
            }
            
            _eventStoryLine.text = _dto.fesOverviewData.story_line;
        }

        /// <summary>
        /// Sends the current _dto as the play request. A failure or an empty response keeps the
        /// player here; success moves to the event top for this event with the revival flag set.
        /// </summary>
        private IEnumerator ExecuteRevivalEventPlayApi()
        {
            bool isSuccess = false;
            RevivalEventPlayDto playDto = null;
            yield return new RevivalEventPlayApi(_dto)
                .ConnectAndWait<RevivalEventPlayDto>((success, dto) =>
                {
                    isSuccess = success;
                    playDto = dto;
                });
            if (!isSuccess || playDto == null)
            {
                yield break;
            }

            new SceneTransitionService().GoToEventTop(_dto.fesOverviewData.fesId, true, TransitionType.BgChange);
        }

        /// <summary>
        /// 遷移時に渡されるパラメータ
        /// </summary>
        public class SceneParam
        {
            public int MFesId { get; set; }  // m_fes_id
            public int RevivalFesId { get; set; }
            /// <summary>
            /// A RevivalFesId of 0 means a normal event; any other value marks a revival.
            /// </summary>
            public bool IsRevival { get { return RevivalFesId != 0; } }
        }
    }
}
