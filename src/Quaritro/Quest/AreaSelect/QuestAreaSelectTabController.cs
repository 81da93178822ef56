/*
 * Sets up one category tab in the area select tab column. It shows the category's label, moves
 * itself down according to its order, and wires its toggle to a callback. It picks badges and a
 * balloon from server notice labels that name its category. Initialize must run before
 * isNoticeActive, which reads the label list and category that Initialize stores.
 */
namespace Quaritro.Quest.AreaSelect
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Quaritro.Model;
    using UnityEngine;
    using UnityEngine.UI;

    public class QuestAreaSelectTabController : MonoBehaviour
    {
        [SerializeField]
        private Toggle _toggle;

        [SerializeField]
        private Text _labelActive;

        [SerializeField]
        private Text _labelInactive;

        [SerializeField]
        private Image _imgBalloon;

        [SerializeField]
        private Text _labelBalloon;

        [SerializeField]
        private GameObject _campaignNoticeBadge;

        [SerializeField]
        private GameObject _lockingBadge;

        [SerializeField]
        private GameObject _noticeBadge;

        /// <summary>
        /// Kept for isNoticeActive; a null list makes every notice check false.
        /// </summary>
        private List<DifficultyAdditionalLabel> _labelList;

        private AreaCategory _areaCategory;

        public void Initialize(List<DifficultyAdditionalLabel> labelList, CategoryTabData tabData, int tabCount, bool interactable, bool isInitArea, System.Action callback)
        {
            this._labelList = labelList;
            this._areaCategory = tabData.categoryType;

            // The text key ends with the category's enum name, and both label objects show the
            // same text.
            string labelText = ExternalTextController.Instance.GetText("routine_area_select_tab_" + this._areaCategory);
            this._labelActive.text = labelText;
            this._labelInactive.text = labelText;

            // The "active" label is the one shown while the toggle is off and the "inactive" label
            // while it is on; the listener below keeps that pairing.
            this._labelActive.gameObject.SetActive(!isInitArea);
            this._labelInactive.gameObject.SetActive(isInitArea);
            this._toggle.interactable = interactable;
            this._toggle.isOn = isInitArea;
            // A tab that can't be selected gets a white label; otherwise the label keeps its
            // prefab colour.
            this._labelActive.color = this._toggle.interactable ? this._labelActive.color : Color.white;

            this._toggle.onValueChanged.AddListener((isOn) =>
            {
                this._labelActive.gameObject.SetActive(!isOn);
                this._labelInactive.gameObject.SetActive(isOn);

                // The callback fires only when the toggle turns on, not when selecting another tab
                // turns it off.
                if (isOn && callback != null)
                {
                    callback();
                }
            });

            //位置調整とアクティブ化
            this.transform.localPosition += new Vector3(0, -115f * (tabCount - 1));
            // Each clone is moved down from the prototype's position by 115 units per place before
            // it is shown, so the third tab (tabCount 3) lands 230 units lower.
            this.gameObject.SetActive(true);

            //バッジ
            bool isCampaignActive = this.isNoticeActive(NoticeTargetType.area_category);
            // The campaign badge takes precedence: when it shows, the locking and notice badges
            // stay hidden whatever badgeType says.
            this._campaignNoticeBadge.SetActive(isCampaignActive);
            this._lockingBadge.SetActive((!isCampaignActive && tabData.badgeType == TabBadgeType.locking));
            this._noticeBadge.SetActive((!isCampaignActive && tabData.badgeType == TabBadgeType.notice));

            //吹き出し
            bool isBalloonActive = this.isNoticeActive(NoticeTargetType.area_category_balloon);
            this._imgBalloon.gameObject.SetActive(isBalloonActive);

            if (isBalloonActive)
            {
                // Only a balloon-type label that lists this tab's category counts here.
                this._labelBalloon.text = labelList.FirstOrDefault(d => d.target_type == NoticeTargetType.area_category_balloon
                    && d.target_list != null
                    && d.target_list.Contains(this._areaCategory.ToString())).comment;
            }
        }

        /// <summary>
        /// Returns true as soon as one label lists this tab's category name and has the requested
        /// type; an empty list gives false.
        /// </summary>
        private bool isNoticeActive(NoticeTargetType tabType)
        {
            if (this._labelList == null)
            {
                return false;
            }

            bool isActive = false;
            foreach (var label in this._labelList)
            {
                isActive = label.target_list != null
                    && label.target_list.Contains(this._areaCategory.ToString())
                    && label.target_type == tabType;

                if (isActive)
                {
                    break;
                }
            }

            return isActive;
        }
    }
}
