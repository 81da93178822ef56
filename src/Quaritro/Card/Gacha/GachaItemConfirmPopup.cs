/*
 * Confirmation popup shown before spending gems, paid currency or points on a gacha draw. SetData
 * stores the request and fills the before and after balances, the matching currency icons and the
 * explanation text. Confirming jumps to the gacha play scene for the stored gacha id, while
 * cancelling or the back key closes and destroys the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;
using RALDATOR.ResourceLoader;
using Quaritro.Model;

namespace Quaritro.Card.Gacha
{
    public class GachaItemConfirmPopup : PopupBase
    {
        [Header("Buttons")]
        [SerializeField]
        public Button YesButton;

        [SerializeField]
        private Button CancelButton;

        [Header("Labels")]
        [SerializeField]
        private Text UseExplanatoryText;

        [SerializeField]
        private Text SupplementaryText;

        [SerializeField]
        private Text BeforeItem;

        [SerializeField]
        private Text AfterItem;

        [Header("GameObjects")]
        [SerializeField]
        private List<GameObject> GemIconList;

        [SerializeField]
        private List<GameObject> PointIconList;

        /// <summary>
        /// Kept from SetData so the Yes handler can read the gacha id; SetData must run before Yes
        /// is pressed.
        /// </summary>
        private GachaItemUsePopupData PostData;

        private void Awake()
        {
            CancelButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf(null);
            });

            YesButton.onClick.AddListener(() =>
            {
                SceneTransitionManager.GotoScene(SceneType.GachaPlay, PostData.gacha_id);
            });
        }

        public void SetData(GachaItemUsePopupData data)
        {
            PostData = data;
            string ItemUnitStr = null;
            // Gem and paid costs share one unit and icon set; every other cost type is shown as
            // points.
            if (data.cost_type == GachaCostType.gem || data.cost_type == GachaCostType.pay)
            {
                ItemUnitStr = "個";
            }
            else
            {
                ItemUnitStr = "pt";
            }
            BeforeItem.text = data.own_item_count + ItemUnitStr;
            // The after value is own minus need, for example 100 owned and 30 needed shows 70.
            AfterItem.text = (data.own_item_count - data.need_item_count) + ItemUnitStr;
            foreach (GameObject obj in GemIconList)
            {
                obj.SetActive((data.cost_type == GachaCostType.gem || data.cost_type == GachaCostType.pay));
            }
            foreach (GameObject obj in PointIconList)
            {
                obj.SetActive(data.cost_type == GachaCostType.point);
            }

            // The text key ends in the cost type's enum name, and the format receives the needed
            // count as {0} and the draw count as {1}.
            UseExplanatoryText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("gacha_item_use_confirm_popup_" + PostData.cost_type), PostData.need_item_count, PostData.gacha_count);
            // The extra notice appears only for gem costs, not for paid ones.
            SupplementaryText.text = PostData.cost_type == GachaCostType.gem ? SingletonBehaviour<ExternalTextController>.Instance.GetText("gacha_item_use_confirm_popup_attention") : string.Empty;
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            // The back key reuses the cancel handler, so both paths close the popup the same way.
            if (CancelButton != null)
                CancelButton.onClick.Invoke();
        }
    }
}
