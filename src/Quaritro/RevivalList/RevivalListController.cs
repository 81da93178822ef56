/*
 * Drives the revival list scene. On entering, it reads an optional year from the scene parameter
 * (0 when absent) and loads the list from the server. Only if that succeeds does it set up the
 * navigator, the campaign time-limit header, the displayed item counts, up to two banners and the
 * year and order buttons. CallApiAndRefresh is the single loading path: it stores the response in
 * _revivalListDto, sends the player home if required sections are missing, resets to ascending
 * order and redraws the list through Refresh. _desc is the shared order flag that SortToggle flips
 * and Refresh reads, and queued server popups are shown once the scene has appeared.
 */
using Quaritro.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using Quaritro.EventRanking;
using Quaritro.Fes;
using Quaritro.RevivalEvent;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.RevivalList {

    public sealed class RevivalListController : SceneControllerBase {

        public class SceneParam {
            /// <summary>
            /// A year of 0 is passed unchanged to the list request.
            /// </summary>
            public SceneParam(int display_year = 0) {
                displayYear = display_year;
            }
            public int displayYear { get; set; }
        }

        [Header("UI-Header")]
        [SerializeField] GameObject _timeLimitRoot;
        [SerializeField] Text _timeLimitText;
        [SerializeField] Text _timeLimitBalloonText;
        [SerializeField] CountdownTimerText _restTimeText;
        [SerializeField] Transform _costCountGrid;
        [SerializeField] CostCountCell _costCountCell;
        
        [Header("UI")]
        [SerializeField] Transform _bannerGrid;
        [SerializeField] FlickBannerCell _bannerPrototype;
        [SerializeField] RevivalListerView _revivalListerView;
        [SerializeField] RevivalListerCell _revivalListerCell;
        
        [Header("Badge")]
        [SerializeField] GameObject _badgeNew;
        [SerializeField] GameObject _badgeClear;

        [Header("Sort")]
        [SerializeField] RevivalSortPopup _sortPopup;
        [SerializeField] Button _sortButton;
        [SerializeField] Text _sortButtonText;
        [SerializeField] Button _sortAscArrowButton;
        [SerializeField] Button _sortDescArrowButton;

        RevivalListDto _revivalListDto;
        bool _desc;

        /// <summary>
        /// The countdown's time-out hides the whole time-limit header, so the header disappears if
        /// the campaign ends while the scene is open.
        /// </summary>
        protected void Awake() {
            base.Awake();
            _restTimeText.onTimeOut.AddListener(() => {
                _timeLimitRoot.gameObject.SetActive(false);
            });
        }

        public override IEnumerator OnEnterScene() {
            yield return base.OnEnterScene();

            // With no scene parameter the year falls back to 0.
            var sceneParameter = (SceneParam)SceneTransitionManager.currentSceneParam;
            var displayYear = sceneParameter == null ? 0 : sceneParameter.displayYear;

            var apiSuccess = false;
            yield return CallApiAndRefresh(
                displayYear,
                () => { apiSuccess = true; }
            );
            
            // On failure the scene stops here, so no navigator, header, cells or buttons are set
            // up.
            if (!apiSuccess) {
                yield break;
            }

            //ナビゲータ設定
            SetNavigator();

            var isCampaignTerm = _revivalListDto.revival_fes_campaign.is_campaign_term;

            if(isCampaignTerm) {
                _timeLimitText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_list_time_limit_text");
                _timeLimitBalloonText.gameObject.SetActive(false);
                _restTimeText.gameObject.SetActive(false);

                // Remaining seconds are the campaign end minus the current time from common data,
                // truncated to whole seconds.
                var rest_seconds = (int)(_revivalListDto.revival_fes_campaign.campaign_end_date.Value - SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date).TotalSeconds;
                var timeSpan = TimeSpan.FromSeconds(rest_seconds);

                // The countdown is started in both branches, so its time-out can hide the header
                // even while only the balloon is visible.
                _restTimeText.SetRestSecond(rest_seconds, true);

                // Example: 97200 s (1 day 3 h) shows the day text with 1. 8100 s (2 h 15 min)
                // shows the hour text with 2 and 15. 2700 s (45 min) skips the balloon and shows
                // the live countdown instead.
                if (timeSpan.TotalHours >= 1) {
                    var dayHourMinText = string.Empty;
                    if (timeSpan.Days >= 1) {
                        //1日以上「あと〇〇日」
                        dayHourMinText = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_list_time_limit_baloon_day"), timeSpan.Days);
                    } else if (timeSpan.Hours >= 1) {
                        //1時間以上「あと〇〇時間」
                        dayHourMinText = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_list_time_limit_baloon_hour"), timeSpan.Hours, timeSpan.Minutes);
                    }
                    _timeLimitBalloonText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_list_time_limit_baloon_text"), dayHourMinText);
                    _timeLimitBalloonText.gameObject.SetActive(true);
                } else {
                    //1時間未満は「残りInt:mm:ss」
                    _restTimeText.timerFormat = SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_list_time_limit_countdown_text");
                    _restTimeText.gameObject.SetActive(true);
                }
            }
            // Outside a campaign term the whole header is hidden and the branch above is skipped.
            _timeLimitRoot.gameObject.SetActive(isCampaignTerm);

            //表示アイテムの描画
            _costCountCell.gameObject.SetActive(false);
            //既存の子要素を削除
            foreach (Transform item in _costCountGrid) { Destroy(item.gameObject); }

            // A null or empty id list leaves the grid empty.
            if (_revivalListDto.revival_list_info.display_item_id_list?.Count > 0) {
                foreach (var displayItemId in _revivalListDto.revival_list_info.display_item_id_list) {
                    var costCountCell = Instantiate(_costCountCell, _costCountGrid);
                    costCountCell.Initialize(displayItemId);
                    costCountCell.gameObject.SetActive(true);
                }
            }

            //バナーの描画
            //既存の子要素を削除
            foreach (Transform item in _bannerGrid) { Destroy(item.gameObject); }
            _bannerPrototype.gameObject.SetActive(false);

            //バナーは最大2つ
            if (_revivalListDto.banner_list?.Count > 0) {
                // Only the first two banners are drawn, in server order.
                foreach (var flickBannerDto in _revivalListDto.banner_list.Take(2)) {
                    var flickBannerCell = Instantiate(_bannerPrototype, _bannerGrid);
                    flickBannerCell.gameObject.SetActive(true);
                    flickBannerCell.StartDrawData(flickBannerDto);
                }
            }

            //年度の描画
            if (_revivalListDto.revival_list_info.display_year_list != null) {
                // The popup lists the years with the current one marked. Choosing one reloads
                // through CallApiAndRefresh without a success callback, so only the list and the
                // year label change, while header, banners and item cells keep their earlier
                // state.
                _sortButton.onClick.AddSingleListener(() => {
                    UpperViewManager.CreateAndShow(
                        _sortPopup,
                        UpperViewMode.Popup,
                        UpperViewLayer.Popup,
                        null
                    ).DrawData(
                        _revivalListDto.revival_list_info.display_year_list,
                        _revivalListDto.revival_list_info.display_year,
                        (year) => {
                            StartCoroutine(CallApiAndRefresh(year));
                        });
                });
                _sortButton.gameObject.SetActive(true);
            } else {
                _sortButton.gameObject.SetActive(false);
            }

            // Both arrows flip the same flag. Refresh shows only one of them at a time, so the
            // visible arrow matches the current order.
            _sortAscArrowButton.onClick.AddSingleListener(() => {
                SortToggle();
            });
            _sortDescArrowButton.onClick.AddSingleListener(() => {
                SortToggle();
            });
        }

        void SortToggle() {
            _desc = !_desc;
            Refresh();
        }

        /// <summary>
        /// The response is assigned even when the request fails. If the info, campaign or list
        /// section is missing, it reports the error and leaves for Home. Otherwise it resets to
        /// ascending order, redraws and then calls onSuccessCallback, so the callback runs only for
        /// complete data.
        /// </summary>
        IEnumerator CallApiAndRefresh(int displayYear, UnityAction onSuccessCallback = null) {
            var apiSuccess = false;

            yield return new RevivalListApi(displayYear)
                .ConnectAndWait<RevivalListDto>((s, d) => {
                    apiSuccess = s;
                    _revivalListDto = d;
                });

            if (!apiSuccess || _revivalListDto == null) {
                yield break;
            }

            if (_revivalListDto.revival_list_info == null || _revivalListDto.revival_fes_campaign == null || _revivalListDto.revival_fes_list == null) {
                ErrorReportApi.SendClientErrorReport($"necessary data is null, so could not draw revival list.");
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.FadeBlack);
                yield break;
            }

            // Each successful load starts in server order, whatever order was chosen before.
            _desc = false;
            Refresh();
            onSuccessCallback?.Invoke();
        }

        private void Refresh() {
            // The list is copied so that Reverse leaves the stored list untouched. Descending is
            // the server order reversed, e.g. A, B, C shown as C, B, A.
            var list = _revivalListDto.revival_fes_list.ToList();
            if (_desc) {
                list.Reverse();
            }
            _revivalListerView.SetItemList(list);
            _sortButtonText.text = _revivalListDto.revival_list_info.display_year.ToString();
            _sortAscArrowButton.gameObject.SetActive(!_desc);
            _sortDescArrowButton.gameObject.SetActive(_desc);
        }

        void SetNavigator() {
            var navigator = NavigationController.Instance;
            // Back always returns Home with a black fade.
            navigator.SetBackButtonCallback(() => {
                SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.FadeBlack);
            });

            navigator.SetHelpButtonCallback(() => {
                // The help popup is read from the latest loaded data at tap time, so after a year
                // change it uses that year's response.
                if (_revivalListDto.revival_list_info.help_popup == null) {
                    ErrorReportApi.SendClientErrorReport($"help popup is empty, so could not open help popup.");
                    return;
                }

                var list = new List<PopupBody>{ _revivalListDto.revival_list_info.help_popup };
                StartCoroutine(CommonPopupManager.ShowPopupListAndWait(list));
            });
        }

        public override IEnumerator OnAppearScene() {
            //共通ポップアップ
            yield return base.OnAppearScene();
            
            // Nothing is shown if loading failed or the server sent no popup list.
            if (_revivalListDto == null || _revivalListDto.popup_list == null) {
                yield break;
            }
            
            yield return StartCoroutine(CommonPopupManager.ShowPopupListAndWait(_revivalListDto.popup_list));
        }


    }

    public class RevivalListDto : BaseDto {

        public class RevivalListInfoDto {
            public int display_year { get; set; }
            public List<int> display_year_list { get; set; }
            public List<int> display_item_id_list { get; set; }
            public PopupBody help_popup { get; set; }
        }

        public class RevivalFesCampaignDto {
            public bool is_campaign_term { get; set; }
            /// <summary>
            /// Must hold a value whenever is_campaign_term is true, since OnEnterScene reads it
            /// with .Value in that case.
            /// </summary>
            public DateTime? campaign_end_date { get; set; }
        }

        /// <summary>
        /// revival_list_info, revival_fes_campaign and revival_fes_list are required;
        /// CallApiAndRefresh sends the player home when any of them is null.
        /// </summary>
        public RevivalListInfoDto revival_list_info { get; set; }
        public RevivalFesCampaignDto revival_fes_campaign { get; set; }
        public List<FlickBannerDto> banner_list { get; set; }
        public List<PopupBody> popup_list { get; set; }
        public List<RevivalListRevivalDataDto> revival_fes_list;
    }

    public class RevivalListAppealBonusData : GiveBonus {
        public int get_count { get; set; }
        public int max_count { get; set; }
    }
    
    public class RevivalListRevivalDataDto {
        public int m_revival_fes_id { get; set; }
        public int original_m_fes_id { get; set; }
        public bool is_new { get; set; }
        public bool is_clear { get; set; }
        public List<RevivalListAppealBonusData> appeal_bonus_list { get; set; }
    }

}
