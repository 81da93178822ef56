/*
 * Fills in and closes a confirmation popup shown before playing a revival event. DrawData first
 * requires play cost info. Outside a campaign term, and when item master data exists, it loads the
 * cost item icon, reads the owned count at call time, subtracts the cost and builds a cost label
 * that goes in front of the message. It then loads the event banner, wires both buttons and shows
 * either the item counts or the campaign message. Yes hides the popup and runs the caller's action
 * only after hiding, while No just hides it.
 */
using Quaritro.EventTop;
using Quaritro.Fes;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.RevivalEvent {
    public class RevivalEventConfirmPopupController : PopupBase {
        [SerializeField] private Text _popupMessageText;
        [SerializeField] private Text _beforeCountText;
        [SerializeField] private Text _afterCountText;
        [SerializeField] private RawImage _eventBannerImage;
        [SerializeField] private RawImage _useItemImage;
        [SerializeField] private Button _popupNoButton;
        [SerializeField] private Button _popupYesButton;
        [SerializeField] private GameObject _itemCountObject;
        [SerializeField] private GameObject _campaignMessageObject;
        
        public void DrawData(FesOverviewDto overviewDto, UnityAction onYes) {

            // Missing popup or cost info reports an error and destroys the popup, so the caller's
            // onYes is never reached.
            if(overviewDto?.play_popup_info?.play_cost_info == null) {
                ErrorReportApi.SendClientErrorReport($"necessary data is null, so could not draw revival event confirm popup.");
                HideAndDestroySelf();
                return;
            }
          
            //消費アイテムの描画
            string costName = string.Empty;
            // During a campaign term, or without item master data, no cost is drawn and costName
            // stays empty, so the message has no prefix.
            if (!overviewDto.play_popup_info.is_campaign_term && overviewDto.play_popup_info.play_cost_info.mItemData != null) {
                
                //コストのアイテムを読み込んで設定
                TextureLoader.Item.LoadOrDownload(overviewDto.play_popup_info.play_cost_info.cost_id, (texture) => {
                    if (texture != null && _useItemImage != null) {
                        _useItemImage.texture = texture;
                    }
                });
                
                //アイテムをいくつ持っているか(OwnItem)とコスト(BannerData)を取得。それぞれ消費前(before)と消費後(after)を計算し表示
                //アイテムの所持数は更新される場合があるため、API叩いたタイミングではなくこのタイミングで取得
                var beforeCostItem = ItemManager.CountOwnItems(new int[]{ overviewDto.play_popup_info.play_cost_info.cost_id });
                // Example: owning 5 with cost_count 3 shows 5 and 2. Owning 2 gives -1, which is
                // reported below and the popup is closed.
                var afterCostItem = beforeCostItem - overviewDto.play_popup_info.play_cost_info.cost_count;
                
                //タップしているのでコストがマイナスになっていることはありえないが、PHPとの兼ね合いもあるのでここはAPIErrorを出すようにしておく
                if(afterCostItem < 0) {
                    ErrorReportApi.SendClientErrorReport($"item is insufficient, so could not draw revival event confirm popup.");
                    HideAndDestroySelf();
                    return;
                }
                _beforeCountText.text = beforeCostItem.ToString();
                _afterCountText.text = afterCostItem.ToString();

                // The cost label template receives the item name and the cost count, in that
                // order.
                costName = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_event_confirm_popup_cost_label"),
                    overviewDto.play_popup_info.play_cost_info.mItemData.item_name,
                    overviewDto.play_popup_info.play_cost_info.cost_count
                    );
            }

            // The playable hour is filled into the message template, and the cost label, if any,
            // is put in front of it.
            _popupMessageText.text = costName + string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("revival_event_confirm_popup_message_label"),
                overviewDto.play_popup_info.playable_hour);

            //バナーの読み込み
            TextureLoader.Default.LoadOrDownload(overviewDto.fesOverviewData.bannerPath, (texture) => {
                if (texture != null && _eventBannerImage != null) {
                    _eventBannerImage.texture = texture;
                }
            });

            _popupNoButton.onClick.AddSingleListener(() => {
                HideAndDestroySelf();
            });

            // onYes is passed as the hide callback, so the caller's action starts only after the
            // popup has been hidden.
            _popupYesButton.onClick.AddSingleListener(() => {
                HideAndDestroySelf(() => {
                    onYes?.Invoke();
                });
            });
            
            // These two objects are always set opposite to each other, so exactly one of them is
            // active.
            _itemCountObject.SetActive(!overviewDto.play_popup_info.is_campaign_term);
            _campaignMessageObject.SetActive(overviewDto.play_popup_info.is_campaign_term);
        }
    }
}
