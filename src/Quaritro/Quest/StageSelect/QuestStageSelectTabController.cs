/*
 * Builds the stage tab column by cloning the template TabObject once per stage and stacking the
 * clones 94 units apart. Each clone's Toggle updates the shared SelectStage, redraws its cell,
 * flips the battle tab visuals and reports the stage to the callback. The battle toggle clears
 * SelectStage. ControllerList and ToggleList share their indices with StageList, and
 * RefreshTabAll, ChangeDisplayInfo and ChangeSelectTab depend on this. Initialize must run before
 * those methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Quest.StageSelect
{
    public class QuestStageSelectTabController : MonoBehaviour
    {
        // List
        [SerializeField]
        GameObject TabObject;

        [SerializeField]
        Toggle BattleToggle;
        [SerializeField]
        GameObject BattleTabOff;
        [SerializeField]
        GameObject BattleTabOn;

        List<QuestStageTabCellController> ControllerList = new List<QuestStageTabCellController>();
        List<Toggle> ToggleList = new List<Toggle>();
        List<IPlace> StageList;

        bool IsDisplayMission = false;
        IPlace SelectStage = null;

        bool IsAllQuestClear = false;

        /// <summary>
        /// TabController 初期化
        /// </summary>
        public void Initialize(int selectQuestId, List<IPlace> stageList, Action<IPlace> callback, bool isAllQuestClear)
        {
            StageList = stageList;

            // If no stage matches the id, the first stage is used; an empty list throws here.
            SelectStage = stageList.FirstOrDefault(quest => quest.stage_id == selectQuestId) ?? stageList[0];

            IsAllQuestClear = isAllQuestClear;
            // When every quest is cleared, the last stage gets no tab. For example, 5 stages give
            // 4 tabs.
            for (int i = 0; i < (IsAllQuestClear ? StageList.Count - 1 : StageList.Count); i++)
            {
                var stageToggle = Instantiate(TabObject, TabObject.transform.parent);
                var cellController = stageToggle.GetComponent<QuestStageTabCellController>();
                ControllerList.Add(cellController);

                var toggleController = stageToggle.GetComponent<Toggle>();
                ToggleList.Add(toggleController);

                toggleController.isOn = stageList[i] == SelectStage;
                cellController.Initialize((QuestPlace)stageList[i], toggleController.isOn, IsDisplayMission);

                // The index is copied so that each listener keeps its own stage, not the final
                // value of the loop variable.
                var tmpIndex = i;
                toggleController.onValueChanged.AddListener((isOn) => {
                    if (isOn)
                    {
                        SelectStage = stageList[tmpIndex];
                    }
                    cellController.Initialize((QuestPlace)stageList[tmpIndex], isOn, IsDisplayMission);
                    if (isOn && callback != null)
                    {
                        callback(stageList[tmpIndex]);
                    }
                    // Turning a stage tab on shows the battle tab as off, and turning it off shows
                    // the battle tab as on.
                    BattleTabOn.SetActive(!isOn);
                    BattleTabOff.SetActive(isOn);
                });

                var rectTransform = stageToggle.GetComponent<RectTransform>();

                // The offset is relative to the template's position; for example, i = 2 moves the
                // clone 188 units down.
                rectTransform.localPosition += new Vector3(0, -94 * i);

                stageToggle.SetActive(true);
            }
            // The template is hidden after cloning so that only the clones are visible.
            TabObject.SetActive(false);

            BattleToggle.onValueChanged.AddListener((isOn) =>
            {
                // Turning the battle toggle off does nothing; the stage toggles reset the battle
                // visuals themselves.
                if (isOn)
                {
                    SelectStage = null;
                    BattleTabOn.SetActive(isOn);
                    BattleTabOff.SetActive(!isOn);
                }
            });
        }

        public void RefreshTabAll(List<IPlace> questList)
        {
            for (int i = 0; i < ControllerList.Count; i++)
            {
                QuestStageTabCellController tab = ControllerList[i];
                // Each cell keeps its own isSelect flag. Mission display is turned off here, but
                // the IsDisplayMission field is not changed. questList is read by the same indices
                // as the tabs.
                tab.Initialize((QuestPlace)questList[i], tab.isSelect, false);
            }
        }

        public void ChangeDisplayInfo()
        {
            // Switches every cell between the mission info and the stage name, keeping the current
            // selection.
            IsDisplayMission = !IsDisplayMission;
            for(int i = 0; i < ControllerList.Count; i++) {
                ControllerList[i].Initialize((QuestPlace)StageList[i], StageList[i] == SelectStage, IsDisplayMission);
            }
        }

        public void ChangeSelectTab(IPlace selectStage)
        {
            SelectStage = selectStage;
            for (int i = 0; i < ToggleList.Count; ++i)
            {
                // Only the matching toggle is set on. If it was off, its onValueChanged listener
                // runs and fires the callback.
                if(StageList[i] == SelectStage){
                    ToggleList[i].isOn = StageList[i] == SelectStage;
                }
            }
        }

        public QuestStageTabCellController GetSelectTab()
        {
            // Returns null when no cell is marked as selected, for example while the battle tab is
            // chosen.
            return ControllerList.FirstOrDefault(d => d.isSelect);
        }
    }
}
