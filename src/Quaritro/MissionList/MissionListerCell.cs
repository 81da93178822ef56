/*
 * Draws one mission row: the name with highlighted parts, the end time, the reward icon and count,
 * and the progress. It then sets colors, the received badge and the receive button from the
 * mission status. Status 0 shows the badge. Status 1 enables the receive button, which starts the
 * reward request on the scene controller. In group 1, status 9 turns the button into a jump to
 * another scene, or a guide popup for one mission id. PlayAnimation is the follow-up once a reward
 * is taken: it locks the button and starts the animator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Quaritro.Model;

namespace Quaritro.MissionList {
    public class MissionListerCell : RALDATOR.UI.ItemListerCell<UMission> {
        [SerializeField] Text lbName;
        [SerializeField] Text lbEnd;
        [SerializeField] Text lbRewardItemQuantity;
        [SerializeField] Text lbProgress;
        [SerializeField] RawImage imgRewardItemIcon;
        [SerializeField] Slider slProgress;
        [SerializeField] Button pbReceive;
        [SerializeField] GameObject badgeReceived;
        [SerializeField] Animator animator;
        [SerializeField] RALDATOR.UI.GraphicColorTransition _graphicColor;
        [SerializeField] RALDATOR.UI.GraphicColorTransition _graphicColorCanceler;
        [SerializeField] Tutorial.TutorialPopup _pfBattleGuidePopup;

        /// <summary>
        /// This mission id opens the guide popup instead of asking to move to another scene.
        /// </summary>
        private const int BeginnerBattleMissionId = 68;

        protected override IEnumerator DrawData(UMission data) {
            // Braces in the master name mark highlighted text. "Win {3} times" becomes "Win
            // <color=#be1374>3</color> times".
            lbName.text = data.MMission.name.Replace("{", "<color=#be1374>").Replace("}", "</color>");

            if (lbEnd != null) {
                if (!data.end_date.HasValue) {
                    lbEnd.text = string.Empty;
                }
                else if (data.end_date.Value.ToString("yy").Equals("99")) {
                    lbEnd.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("mission_list_no_limit_text");
                }
                else {
                    // The "まで" at the end is literal text added after the formatted date.
                    lbEnd.text = data.end_date.Value.ToString("yy/MM/dd HH:mmまで");
                }
            }
            lbRewardItemQuantity.text = $"×{data.MMission.give_count}";
            lbProgress.text = $"{data.clear_count}/{data.need_count}";
            // Progress is a float ratio. Clear 3 of need 5 gives 0.6.
            slProgress.value = (float)data.clear_count / (float)data.need_count;
            RALDATOR.ResourceLoader.TextureLoader.Item.LoadOrDownload(
                data.MMission.give_id,
                imgRewardItemIcon);

            switch (data.status) {
                case 0:
                    _graphicColor.SetColorImmediate();
                    break;
                // Status 1: the main color change waits until the row's animation event fires
                // playingCallback. The canceler color is applied at once.
                case 1:
                    var ev = GetComponent<AnimationEventCommon>();

                    if (ev != null) {
                        ev.playingCallback = () => {
                            _graphicColor.SetColor();
                        };
                    }

                    if (_graphicColorCanceler != null) {
                        _graphicColorCanceler.SetColorImmediate();
                    }
                    break;
                default:
                    if (_graphicColorCanceler != null) {
                        _graphicColorCanceler.SetColorImmediate();
                    }
                    break;
            }

            // The received badge shows only for status 0.
            badgeReceived.SetActive(data.status == 0);

            if (pbReceive != null) {
                Debug.Log("data.MMission.m_mission_group_id = " + data.MMission.m_mission_group_id);
                Debug.Log("data.status = " + data.status);
                // Group 1 with status 9 is the one case where the button does not claim a reward
                // but opens a destination.
                if (data.MMission.m_mission_group_id == 1 &&
                    data.status == 9) {
                    pbReceive.interactable = true;
                    // Listeners are cleared before one is added, so drawing the same cell again
                    // does not stack click handlers.
                    pbReceive.onClick.RemoveAllListeners();
                    Debug.Log("data.MMission.scene = " + data.MMission.url_scheme);
                    pbReceive.onClick.AddListener(() => {
                        if (data.m_mission_id == BeginnerBattleMissionId) {
                            ShowBattleIntroductionPopup();
                        }
                        else {
                            // Asks for confirmation with the mission's link_name filled into the
                            // text. Only a yes answer runs the mission's url_scheme.
                            RALDATOR.UpperView.AlertManager.ShowYesNoAlert(
                                SingletonBehaviour<ExternalTextController>.Instance.GetText("confirm_popup_title"),
                                string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("mission_list_transit_scene"), data.MMission.link_name),
                                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_yes"),
                                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_button_no"),
                                (isYes) => {
                                    if (isYes == true) {
                                        Debug.Log("data.MMission.scene = " + data.MMission.url_scheme);
                                        UrlSchemeController.ActionUrlScheme(data.MMission.url_scheme);
                                    }
                                });
                        }
                    });
                }
                else {
                    // In every other case the button works only for status 1. A click starts
                    // ReceiveReward for this single mission id, as a coroutine running on this
                    // cell.
                    pbReceive.interactable = data.status == 1;
                    pbReceive.onClick.RemoveAllListeners();
                    pbReceive.onClick.AddListener(() => {
                        StartCoroutine(MissionListSceneController.Main.ReceiveReward(new List<int>() { data.m_mission_id }));
                    });
                }
            }

            yield break;
        }

        /// <summary>
        /// Turns the button off first so the reward cannot be claimed twice while the animation
        /// plays. Enabling the animator starts the animation.
        /// </summary>
        public void PlayAnimation() {
            pbReceive.interactable = false;

            if (animator != null) {
                animator.enabled = true;
            }
        }

        /// <summary>
        /// Opens the guide prefab as a popup with one tutorial image page. Closing it hides and
        /// destroys the popup object.
        /// </summary>
        private void ShowBattleIntroductionPopup() {
            var popup = RALDATOR.UpperView.UpperViewManager.CreateAndShow(_pfBattleGuidePopup, RALDATOR.UpperView.UpperViewMode.Popup);
            var tutorialPopupDatas = new List<Tutorial.TutorialPopupData>() {
                new Tutorial.TutorialPopupData("Img_Tutorial_Popup_Begginer_Mission_1.png")
            };
            popup.tutorialPopupListerView.SetItemList(tutorialPopupDatas);

            popup.onTapCloseButton.AddListener(() => {
                RALDATOR.UpperView.UpperViewManager.HideAndDestroy(popup.gameObject);
            });
        }
    }
}
