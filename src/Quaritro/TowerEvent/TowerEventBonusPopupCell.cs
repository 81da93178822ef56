/*
 * Draws one bonus row in the tower event bonus popup: a name that depends on the give type, a
 * count label and the bonus icon. The icon is drawn in a coroutine started on this cell.
 */
using UnityEngine;
using Quaritro.Common;
using Quaritro.Home;
using Quaritro.Model;

namespace Quaritro.TowerEvent
{
    public class TowerEventBonusPopupCell : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text _itemNameText;
        [SerializeField]
        private UnityEngine.UI.Text _itemCountText;

        [SerializeField]
        private BonusIcon _bonusIconController;

        public void DrawData(GiveBonus bonusData)
        {
            if (bonusData == null)
            {
                ErrorReportApi.SendClientErrorReport("item data is null, so could not draw scroll.");
                return;
            }

            _itemNameText.text = GetGiveTypeStr(bonusData);

            _itemCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_exchange_item_text_label"), bonusData.give_count);
            // The count label is hidden when give_count is 0 or less, though its text is still
            // set.
            _itemCountText.gameObject.SetActive((0 < bonusData.give_count));
            StartCoroutine(_bonusIconController.DrawData(bonusData, false, false, false, null));
        }

        /// <summary>
        /// Each give type reads its own related master record, and any other type yields an empty
        /// name. Card and story names are each formatted from two fields.
        /// </summary>
        private string GetGiveTypeStr(GiveBonus bonusData)
        {
            switch (bonusData.give_type)
            {
                case GiveType.card:
                    return string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_bonus_popup_card_label"), bonusData.MCard.card_name, bonusData.MCard.MChara.short_name);
                case GiveType.item:
                    return bonusData.MItem.item_name;
                case GiveType.story:
                    return string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("tower_event_top_bonus_popup_story_label"), bonusData.MSubStory.title, bonusData.MSubStory.name);
                case GiveType.glory:
                    return bonusData.MGlory.name;
                case GiveType.background:
                    return bonusData.MBackground.name;
            }

            return string.Empty;
        }
    }
}
