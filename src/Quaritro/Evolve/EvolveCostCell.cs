/*
 * Draws one cost row of the evolve detail screen. The row shows the item thumbnail with its
 * required count, the player's owned count, and a gray tint when the owned count is short. Its tap
 * handler opens an item popup with close and quest buttons.
 */
using Quaritro.Common;
using System.Collections;
using UnityEngine.UI;
using RALDATOR.UI;

namespace Quaritro.Evolve
{
    public class EvolveCostCell : ItemListerCell<EvolveCost>
    {
        [UnityEngine.SerializeField]
        private ItemThumbnail _itemThumb;
        [UnityEngine.SerializeField]
        private Button _itemThumbButton;
        [UnityEngine.SerializeField]
        private GraphicColorTransition _grayscale;

        [UnityEngine.HeaderAttribute("Text")]
        [UnityEngine.SerializeField]
        private Text _itemPosessionLabel;

        protected override IEnumerator DrawData(EvolveCost data)
        {
            var itemData = new ItemThumbnailData()
            {
                m_item_id = data.cost_id,
                count = data.cost_count
            };

            _itemThumb.SetItemData(itemData);

            //目的：通貨が足りているかを判定して通貨画像をグレスケにし、プレイヤーの所持通貨を表示
            var cost_posession = ItemManager.CountOwnItems(data.cost_id);

            // The owned count fills the single placeholder of the localized possession label.
            _itemPosessionLabel.text = string.Format(
                SingletonBehaviour<ExternalTextController>.Instance.GetText("common_posession_label"), cost_posession);

            // Grays the thumbnail only when more are needed than owned, e.g. 5 needed with 3
            // owned; an exact match stays in color.
            if (data.cost_count > cost_posession)
            {
                _grayscale.SetColorImmediate();
            }

            // アイテム画像をタップ出来るようにRaycastをtrueにする
            // グローバルナビではアイテム画像をタップするとアイテムズームになるがトレーニング選択時はズームにならない仕様になったので、このままでいいです
            _itemThumb.GetComponent<Image>().raycastTarget = true;
            // The handler captures this row's data, so the popup names the item of the latest
            // draw.
            _itemThumbButton.onClick.AddSingleListener(() => {

                // The bonus entry names the item with a count of 0, and its master item
                // description fills the popup text.
                var giveBonus = new Model.GiveBonus
                {
                    give_type = GiveType.item,
                    give_id = data.cost_id,
                    give_count = 0
                };

                var text = SingletonBehaviour<ExternalTextController>.Instance;
                var option = new Model.PopupBody
                {
                    popup_type = Model.PopupBody.PopupType.bonus,
                    title = text.GetText("card_evolve_cost_detail_title"),
                    bonus_list = new System.Collections.Generic.List<Model.GiveBonus>
                    {
                        giveBonus
                    },
                    contents = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("card_evolve_cost_detail_description"), giveBonus.MItem.description),
                    bottom_buttons = new System.Collections.Generic.List<Model.PopupBody.Button>
                    {
                        new Model.PopupBody.Button
                        {
                            // There are two buttons: close, and one whose link scheme opens the
                            // quest area select scene with id 1.
                            name = text.GetText("common_button_close"),
                            url_scheme = "LinkType=close",
                            display = Model.PopupBody.Button.Display.negative
                        },
                        new Model.PopupBody.Button
                        {
                            name = text.GetText("card_evolve_cost_detail_quest_button_name"),
                            url_scheme = "LinkType=scene&name=QuestAreaSelect&id=1",
                            display = Model.PopupBody.Button.Display.positive
                        }
                    }
                };

                CommonPopupManager.Show(option);
            });

            // Drawing finishes within the first step; the coroutine form comes from the
            // ItemListerCell override.
            yield break;
        }
    }
}
