/*
 * Write-only sink for update payloads, where each setter forwards its value to CardManager, to
 * ItemManager or to the stored player data, and that last one also refreshes the navi menu.
 */
using Quaritro.ItemList;
using System.Collections.Generic;

namespace Quaritro
{
    public class PlayerDataUpdate
    {
        public List<Card.CardSummaryDto> card_list_update { set { CardManager.UpdateList(value); } }
        public List<int> card_list_delete { set { CardManager.DeleteList(value); } }
        public List<UItemData> item_list_update { set { ItemManager.UpdateList(value); } }
        public RevivalFesButtonInfo revival_fes_button_info
        {
            set
            {
                ContentsDataManager.Instance.playerData.revival_fes_button_info = value;
            }
        }
    }
}
