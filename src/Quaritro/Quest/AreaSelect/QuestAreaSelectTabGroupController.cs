/*
 * Builds the category tab column by cloning a prototype once for each server tab entry. Each clone
 * gets its 1-based order, whether it can be selected and whether it starts selected.
 */
namespace Quaritro.Quest.AreaSelect
{
    using System;
    using System.Collections.Generic;
    using Quaritro.Model;
    using UnityEngine;

    public class QuestAreaSelectTabGroupController : MonoBehaviour
    {
        [SerializeField]
        private GameObject TabPrototype;

        public void Initialize(AreaListDto dto, AreaCategory initAreaCategory_, Action<List<UAreaStage>, AreaCategory> callback)
        {
            // Starts on the requested category only if it has an easy stage list, otherwise on
            // main.
            var initAreaCategory = AreaCategory.main;
            if (dto.FindUAreaStageList(initAreaCategory_, AreaDifficulty.easy) != null)
            {
                initAreaCategory = initAreaCategory_;
            }
            
            int count = 0;
            foreach (var tabData in dto.tab_list)
            {
                count++;
                // プレハブから生成
                var tabObj = GameObject.Instantiate(this.TabPrototype, this.TabPrototype.transform.parent);
                var tabController = tabObj.GetComponent<QuestAreaSelectTabController>();
                var areaStageList = dto.FindUAreaStageList(tabData.categoryType, AreaDifficulty.easy);
                bool interactable = areaStageList != null;
                bool isInitArea = tabData.categoryType == initAreaCategory;
                    
                // Each tab's callback passes that tab's easy-difficulty list and its category.
                tabController.Initialize(dto.label_list, tabData, count, interactable, isInitArea, () => {
                    callback(areaStageList, tabData.categoryType);
                });
            }
            // The prototype is hidden once all the clones exist, so only the clones stay visible.
            this.TabPrototype.SetActive(false);
        }
    }
}
