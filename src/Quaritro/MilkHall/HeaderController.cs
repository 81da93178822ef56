/*
 * Drives the hall header. SetData picks one of two states: with no finish date it shows the call
 * count and the call or recover buttons; with a finish date it shows the remaining-time gauge and
 * the shorten button. Button handlers open popups through UpperViewManager and pass the user's
 * choice to the owner through the onStartCall, onRecoverCount, onShortenTime and onFinishTime
 * callbacks. Update counts _restSeconds down about once per second, and the shorten confirm popup
 * receives that value. The handlers read _topDto and _rankData, so SetData must run before the
 * buttons are used.
 */
using RALDATOR;
using System.Collections;
using System.Collections.Generic;
using System;
using Quaritro.Common;
using Quaritro.MilkHall;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class HeaderController : MonoBehaviour
    {
       
        [SerializeField] private Button _callButton;
        [SerializeField] private Text _callCountText;

        [SerializeField] private Button _recoverCountButton;
        [SerializeField] private Button _recoverCountButtonDisabled;

        [SerializeField] private Button _checkBonusButton;
        [SerializeField] private Button _shortenTimeButton;
        [SerializeField] private HeaderRestTimeGauge _restTimeGauge;
        [SerializeField] private NavigationController _navigation;

        [Header("Show Objects")]
        [SerializeField] private SelectMemberView _selectMemberView;
        [SerializeField] private RankRewardPopup _rewardPopupPrototype;
        [SerializeField] private ConfirmForceFinishPopup _finishPopupPrototype;
        [SerializeField] private MilkHallItemUsePopup _itemUsePopupPrototype;
        [SerializeField] private MilkHallTutorialScenario _tutorialScenario;
        [SerializeField] private MilkHallRecoverCountConfirmPopup _recoverCountConfirmPopup;
        [SerializeField] private MilkHallShortenTimeItemConfirmPopup _confirmItemUsePopup;



        private MilkHallTopDto _topDto;
        private SelectMemberRankData _rankData;
        /// <summary>
        /// The open item-use popup, kept so HideAndDestroyItemUsePopup can close it when time runs
        /// out. It is null while no popup is open.
        /// </summary>
        private GameObject _showingPopup;

        private int _restSeconds;
        /// <summary>
        /// Frame-time accumulator for the one-second countdown. It starts at 0, so the first Update
        /// already takes a second off.
        /// </summary>
        private float _timeLeft;

        public System.Action<DeckMemberData> onStartCall { private get; set; }
        public System.Action onFinishTime { private get; set; }
        public System.Action<MilkHallCallSupportCostList, ItemDialogContentData> onShortenTime { private get; set; }
        public System.Action onRecoverCount { private get; set; }

        

        private void Awake()
        {
            // Clearing listeners first leaves this handler as the only one on the button.
            _callButton.onClick.RemoveAllListeners();
            _callButton.onClick.AddListener(() =>
            {
                StartCoroutine(ShowDeckEditPanel());

            });

            _recoverCountButton.onClick.RemoveAllListeners();
            _recoverCountButton.onClick.AddListener(() =>
            {
                // The popup shows the remaining recovery count. Only a Yes click reaches
                // onRecoverCount.
                var popup = UpperViewManager.CreateAndShow(_recoverCountConfirmPopup);
                StartCoroutine(popup.SetData(_topDto.hakoniwa.hakoniwa_count));
                popup.onYesClick = () =>
                {
                    if (onRecoverCount != null)
                        onRecoverCount();
                };
            });

            _recoverCountButtonDisabled.onClick.RemoveAllListeners();
            _recoverCountButtonDisabled.onClick.AddListener(() =>
            {
                // The disabled variant only explains through an alert that no recovery is left. It
                // never calls onRecoverCount.
                AlertManager.ShowConfirmAlertClose(
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                    SingletonBehaviour<ExternalTextController>.Instance.GetText("milk_hall_recover_count_not_rest_popup_message"), null);
            });

            //ボーナス確認ボタン
            _checkBonusButton.onClick.AddListener(() =>
            {
                var popup = UpperViewManager.CreateAndShow(_rewardPopupPrototype);
               
                popup.SetData(_rankData, _topDto.hakoniwa.rank);
            });

            _selectMemberView.onDecide = (DeckMemberData deckData) =>
            {
                // Navigation goes back to Top before the owner starts the call, so the deck view
                // phase has ended by the time onStartCall runs.
                _navigation.SetPhase(NavigationController.Phase.Top);
                if (onStartCall != null)
                    onStartCall(deckData);
            
            };

            _shortenTimeButton.onClick.AddListener(() =>
            {
                StartCoroutine(_OnShortenTimeButton());
            });

            // When the countdown ends, any open item popup is destroyed first, and onFinishTime
            // runs only after that hide completes.
            _restTimeGauge.onFinishTime = () =>
            {
                HideAndDestroyItemUsePopup(() =>
                {
                    onFinishTime();
                });
            };
        }

        private void Update()
        {
            _timeLeft -= UnityEngine.Time.deltaTime;

            if (_timeLeft <= 0.0f)
            {
                // The timer is reset to 1 instead of adding 1, so leftover frame time is dropped
                // and the count only roughly follows real seconds.
                _timeLeft = 1.0f;

                // The count stops at 0. For example, 90 set by SetData reaches 0 after about 90
                // seconds.
                if (_restSeconds > 0)
                {
                    _restSeconds--;
                }
            }
        }

        public void SetData(MilkHallTopDto topDto, DateTime currentDateTime, SelectMemberRankData rankData)
        {
            _topDto = topDto;
            _rankData = rankData;

            //もし、報酬をもらっていない場合表示しない
            if (topDto.bonus != null)
            {
                // Returning here skips every button and gauge update below, so the other header
                // fields keep their previous state.
                gameObject.SetActive(false);
                return;
            }
            else
            {
                gameObject.SetActive(true);
            }

            if (string.IsNullOrEmpty(topDto.hakoniwa.finish_date))
            {

                //箱庭が終了しているかどうか
                bool hasCount = _topDto.hakoniwa.hakoniwa_count != null && _topDto.hakoniwa.hakoniwa_count.rest_count > 0;
                // With 0 calls left, exactly one recover button shows: the active one if
                // recoveries remain (for example hakoniwa_count.rest_count 2), the disabled one if
                // none remain. With calls left, neither shows and the call button does.
                _recoverCountButton.gameObject.SetActive(_topDto.hakoniwa.rest_count == 0 && hasCount);
                _recoverCountButtonDisabled.gameObject.SetActive(_topDto.hakoniwa.rest_count == 0 && !hasCount);
                _callButton.gameObject.SetActive(_topDto.hakoniwa.rest_count > 0);
                _checkBonusButton.gameObject.SetActive(true);
                _shortenTimeButton.gameObject.SetActive(false);
                _restTimeGauge.gameObject.SetActive(false);
                // For example, rest_count 3 and max_count 5 show "3/5".
                _callCountText.text = string.Format("{0}/{1}", topDto.hakoniwa.rest_count, topDto.hakoniwa.max_count);
            }
            else
            {
                _callButton.gameObject.SetActive(false);
                _recoverCountButton.gameObject.SetActive(false);
                _recoverCountButtonDisabled.gameObject.SetActive(false);
                _checkBonusButton.gameObject.SetActive(true);
                _shortenTimeButton.gameObject.SetActive(true);
                _restTimeGauge.gameObject.SetActive(true);

                // DateTime.Parse throws FormatException on a string it cannot read, so the start
                // and finish dates must be valid here.
                var startTime = DateTime.Parse(topDto.hakoniwa.play_start_date);

                var baseFinishDateString = topDto.hakoniwa.base_finish_date;
                if (string.IsNullOrEmpty(baseFinishDateString))
                {
                    // Without a base finish date, the gauge's full span ends at the actual finish
                    // date.
                    baseFinishDateString = topDto.hakoniwa.finish_date;
                }

                var finishTime = DateTime.Parse(topDto.hakoniwa.finish_date);
                var baseFinishTime = DateTime.Parse(baseFinishDateString);

                _restTimeGauge.SetData(currentDateTime, startTime, finishTime, baseFinishTime);

                // The remaining time is truncated to whole seconds. It is negative if the finish
                // time has already passed.
                _restSeconds = (int)(finishTime - currentDateTime).TotalSeconds;
            }
        }

        private IEnumerator _OnShortenTimeButton()
        {
            // Any tutorial phase other than Done counts as tutorial mode, and the item and confirm
            // popups are told so.
            var isTutorial = !(_tutorialScenario.GetPhase() == MilkHallTutorialScenario.Phase.Done);
            var shortenClosed = false;

            var itemPopupOpen = false;
            // The callback sets itemPopupOpen when the show finishes, and the tutorial waits on it
            // below.
            var itemPopup = UpperViewManager.CreateAndShow(_itemUsePopupPrototype, UpperViewMode.Popup, UpperViewLayer.Popup, () =>
            {
                itemPopupOpen = true;
            });
            itemPopup.Initialize(_topDto.hakoniwa, MilkHallItemUsePopup.Mode.Time, ItemManager.UItemList, isTutorial, MilkHallItemUsePopup.Tab.Invalid);
            itemPopup.onClose = () =>
            {
                shortenClosed = true;
            };
            _showingPopup = itemPopup.gameObject;

            MilkHallShortenTimeItemConfirmPopup confirmPopup = null;
            var confirmPopupOpen = false;
            // Each item use opens a confirm popup with the current remaining seconds. Only its Yes
            // click reaches onShortenTime.
            itemPopup.onItemUse = (MilkHallCallSupportCostList costInfo, ItemDialogContentData itemData) =>
            {
                confirmPopup = UpperViewManager.CreateAndShow(_confirmItemUsePopup);
                StartCoroutine(confirmPopup.SetData(costInfo, itemData, _restSeconds, isTutorial));
                confirmPopup.onYesClick = () =>
                {
                    if (onShortenTime != null)
                        onShortenTime(costInfo, itemData);
                };
                
                confirmPopup.onFinishOpen=() =>
                {
                    confirmPopupOpen = true;
                };
                
            };

            if (isTutorial)
            {
                // The tutorial step needs the popup fully open, so each step waits for its popup's
                // open flag.
                yield return new WaitUntil(() => itemPopupOpen);    //チュートリアルの時はステータスが開いてから、
                yield return _tutorialScenario.PlayShortenTimeItemTutorial(itemPopup);

                yield return new WaitUntil(() => confirmPopupOpen);    //ステータスが開いてから、
                yield return _tutorialScenario.PlayShortenTimeConfirmTutorial(confirmPopup);
            
            }

            // Waits for the item popup to report closing, then forgets it so a later time-out has
            // nothing to destroy.
            yield return new WaitUntil(() => shortenClosed);    //終了したら、
            _showingPopup = null;
        }

        /// <summary>
        /// onClose runs after the hide finishes when a popup is open, or at once when none is.
        /// Callers get the callback in both cases.
        /// </summary>
        public void HideAndDestroyItemUsePopup(System.Action onClose = null)
        {
            if (_showingPopup != null)
            {
                UpperViewManager.HideAndDestroy(_showingPopup, () =>
                {
                    if (onClose != null)
                        onClose();
                });
            }
            else
            {
                if (onClose != null)
                    onClose();
            }
        }

        public IEnumerator ShowDeckEditPanel()
        {
            // Without SetData there is no rank data to show, so the coroutine ends without
            // changing the phase.
            if (_topDto == null)
            {
                yield break;
            }

            _navigation.SetPhase(NavigationController.Phase.EditDeck);
            yield return _selectMemberView.Show(_rankData);
            // A failed deck list request hides the view, so the navigation goes back to Top.
            if (!_selectMemberView.gameObject.activeSelf)
            {
                _navigation.SetPhase(NavigationController.Phase.Top);
            }
        }
    }
}
