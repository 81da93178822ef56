/*
 * Draws one stage tab. Most visuals come in pairs: element 0 is used when the tab is selected and
 * element 1 when it is not. Initialize records the selection and builds the mission and talk
 * progress icons. It also sets the complete or clear badge, mission info or stage name, button
 * image, lock overlay and notice badge, and the stage name labels. An activate item on the stage
 * chooses the notice animation if the item is owned, and the stay animation if not.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


namespace Quaritro.Quest.StageSelect
{
    public class QuestStageTabCellController : MonoBehaviour
    {
        [SerializeField]
        List<Text> LabelList;

        [SerializeField]
        List<GameObject> ClearIcon;
        [SerializeField]
        List<GameObject> CompleteIcon;
        [SerializeField]
        List<GameObject> MissionInfo;
        [SerializeField]
        List<GameObject> StageName;
        [SerializeField]
        List<GameObject> MissionOff;
        [SerializeField]
        List<GameObject> MissionOn;
        [SerializeField]
        List<GameObject> TalkOff;
        [SerializeField]
        List<GameObject> TalkOn;

        [SerializeField]
        List<Image> ButtonImage;

        [SerializeField]
        List<UnlockEffectController> Unlock;
        [SerializeField]
        List<GameObject> NoticeBadge;

        /// <summary>
        /// Fixed in Awake to the first Unlock entry; PlayUnlockEffect uses only this one.
        /// </summary>
        UnlockEffectController _activeUnlockEffectController;

        public bool isSelect { get; private set; }

        void Awake()
        {
            _activeUnlockEffectController = this.Unlock[0];
        }

        public void Initialize(QuestPlace stage, bool isOn, bool isDisplayMission){
            isSelect = isOn;
            var missionMax = stage.MQuestMissions.Count;
            // Cleared missions are scaled to 0–3 icons and truncated. For example, 2 of 5 cleared
            // gives 1.2, so 1 on icon and 2 off icons.
            var complete = (int)((float)stage.cleared_mission.Count / (float)missionMax * 3f);
            CreateIcons(MissionOn, complete);
            CreateIcons(MissionOff, 3 - complete);
            CreateIcons(TalkOn, stage.talk);
            CreateIcons(TalkOff, stage.talk_max - stage.talk);

            // Complete needs every mission cleared and every talk done. When it shows, the clear
            // icon below is suppressed.
            CompleteIcon[0].SetActive(isOn && stage.cleared_mission.Count == missionMax && stage.talk == stage.talk_max);
            CompleteIcon[1].SetActive(!isOn && stage.cleared_mission.Count == missionMax && stage.talk == stage.talk_max);

            ClearIcon[0].SetActive(!CompleteIcon[0].activeSelf && isOn && stage.clear_count > 0);
            ClearIcon[1].SetActive(!CompleteIcon[1].activeSelf && !isOn && stage.clear_count > 0);

            MissionInfo[0].SetActive(isOn && isDisplayMission);
            MissionInfo[1].SetActive(!isOn && isDisplayMission);
            StageName[0].SetActive(isOn && !isDisplayMission);
            StageName[1].SetActive(!isOn && !isDisplayMission);

            ButtonImage[0].gameObject.SetActive(isOn);
            ButtonImage[1].gameObject.SetActive(!isOn);

            // The lock overlay shows for stages that are not playable, in the variant that matches
            // the selection state.
            Unlock[0].gameObject.SetActive(isOn && !stage.is_playable);
            Unlock[1].gameObject.SetActive(!isOn && !stage.is_playable);

            if (stage.activate_item_info != null)
            {
                var itemInfo = stage.activate_item_info;
                // An item id of zero or less, or no item info at all, plays neither animation.
                if (itemInfo.m_item_id > 0)
                {
                    if (ItemManager.CountOwnItems(new int[] { itemInfo.m_item_id }) > 0)
                    {
                        PlayNoticeEffect();
                    }
                    else
                    {
                        PlayStayEffect();
                    }
                }
            }

            bool isActivateItem = (stage.activate_item_info != null && stage.activate_item_info.is_active);
            NoticeBadge[0].gameObject.SetActive(isOn && isActivateItem);
            NoticeBadge[1].gameObject.SetActive(!isOn && isActivateItem);

            foreach(var label in LabelList){
                label.text = stage.stage_name;
            }
        }

        /// <summary>
        /// Each active template is cloned copyCount times under its own parent and then hidden.
        /// Inactive templates are skipped, so calling Initialize again does not add icons. A count
        /// of zero or less adds none.
        /// </summary>
        private void CreateIcons(List<GameObject> originalList, int copyCount){
            foreach (var original in originalList)
            {
                if (!original.activeInHierarchy) continue;
                for (int i = 0; i < copyCount; i++)
                {
                    var new_icon = Instantiate(original, original.transform.parent);
                }
                original.SetActive(false);
            }
        }

        /// <summary>
        /// Plays the unlock animation only on the first Unlock effect, with no completion callback.
        /// </summary>
        public void PlayUnlockEffect()
        {
            _activeUnlockEffectController.PlayUnlock();
        }

        private void PlayNoticeEffect()
        {
            foreach (var controller in this.Unlock)
                controller.PlayNotice();
        }

        private void PlayStayEffect()
        {
            foreach (var controller in this.Unlock)
                controller.PlayStay();
        }
    }
}
