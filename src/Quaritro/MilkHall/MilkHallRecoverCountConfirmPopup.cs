/*
 * Shows a confirmation popup for recovering a count with an item, built from the first entry of a
 * MilkHallCallSupportCost. SetData must run as a coroutine before display. It checks the cost and
 * master item, sending an error report and stopping when data is missing. It then picks the enough
 * or shortage panel from the owned count, rebinds the buttons, waits for three icon loads and
 * writes the texts. Yes hides the popup and then calls onYesClick, while no, the shortage close
 * button and the back key only hide it.
 */
using System.Collections;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class MilkHallRecoverCountConfirmPopup : PopupBase
    {
        //--
        // common
        //--
        [Header("common")]
        [SerializeField]
        private Text _attentionText;

        //--
        // enough items group
        //--
        [Header("item enough panel")]
        [SerializeField]
        private GameObject _enoughItemGroup;

        [SerializeField]
        private Button _yesButton;

        [SerializeField]
        private RawImage _beforeItemImage;

        [SerializeField]
        private RawImage _afterItemImage;

        [SerializeField]
        private Text _messageText;

        [SerializeField]
        private Text _beforeCountText;

        [SerializeField]
        private Text _afterCountText;

        [SerializeField]
        private Button _noButton;

        //--
        // items shortage group
        //--
        [Header("item shortage panel")]
        [SerializeField]
        private GameObject _shortageItemGroup;

        [SerializeField]
        private Button _shortageCloseButton;

        [SerializeField]
        private RawImage _shortageItemImage;

        [SerializeField]
        private Text _shortageMessageText;

        [SerializeField]
        private Text _shortageItemNameText;

        [SerializeField]
        private Text _shortageItemCountText;

        /// <summary>
        /// Called only after the hide completes, and only from the yes button.
        /// </summary>
        public System.Action onYesClick { private get; set; }

        public IEnumerator SetData(MilkHallCallSupportCost cost)
        {
            MItemData mItem = null;

            // Null or empty cost data sends an error report and ends the coroutine before any
            // button is bound or any text is filled.
            if (cost == null || cost.cost_list == null || cost.cost_list.Count == 0)
            {
                ErrorReportApi.SendClientErrorReport("api cost data is empty, so could not show popup.");
                yield break;
            }

            // Only the first cost entry supplies the item, the icons and the effect.
            mItem = MasterDataRepository.item.FindOne(cost.cost_list[0].cost_id);
            if (mItem == null)
            {
                ErrorReportApi.SendClientErrorReport("master item data is empty, so could not show popup.");
                yield break;
            }

            int uItemCount = ItemManager.CountOwnItems(cost.cost_list[0].cost_id);

            // Any owned count above zero selects the enough panel and zero selects the shortage
            // panel, so for a non-negative count exactly one panel is visible.
            _enoughItemGroup.SetActive(uItemCount > 0);
            _shortageItemGroup.SetActive(uItemCount == 0);

            // Listeners are cleared before being added, so calling SetData again does not stack
            // handlers.
            _yesButton.onClick.RemoveAllListeners();
            _yesButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf(() =>
                {
                    if (this.onYesClick != null)
                    {
                        this.onYesClick();
                    }
                });
            });

            _noButton.onClick.RemoveAllListeners();
            _noButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });

            _shortageCloseButton.onClick.RemoveAllListeners();
            _shortageCloseButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });


            // テクスチャ更新待ち
            bool beforeLoaded = false;
            bool afterLoaded = false;
            bool shortageLoaded = false;

            // All three images stay hidden until every load callback has fired, so no panel shows
            // a half-loaded icon. The WaitUntil below holds the coroutine until then, and the
            // texts are written only afterwards.
            _beforeItemImage.gameObject.SetActive(false);
            _afterItemImage.gameObject.SetActive(false);
            _shortageItemImage.gameObject.SetActive(false);

            TextureLoader.Item.LoadOrDownload(cost.cost_list[0].cost_id, _beforeItemImage, () =>
            {
                beforeLoaded = true;
            });
            TextureLoader.Item.LoadOrDownload(cost.cost_list[0].cost_id, _afterItemImage, () =>
            {
                afterLoaded = true;
            });
            TextureLoader.Item.LoadOrDownload(cost.cost_list[0].cost_id, _shortageItemImage, () =>
            {
                shortageLoaded = true;
            });

            yield return new WaitUntil(() => beforeLoaded && afterLoaded && shortageLoaded);

            _beforeItemImage.gameObject.SetActive(true);
            _afterItemImage.gameObject.SetActive(true);
            _shortageItemImage.gameObject.SetActive(true);

            _beforeCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("milk_hall_recover_count_confirm_popup_item_count"), uItemCount);
            // The after count is the owned count minus RECOVER_COUNT_USE_ITEM_COUNT. The shortage
            // panel shows that same constant as the needed quantity.
            _afterCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("milk_hall_recover_count_confirm_popup_item_count"), uItemCount - MilkHallSceneController.RECOVER_COUNT_USE_ITEM_COUNT);
            _shortageItemCountText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_count"), MilkHallSceneController.RECOVER_COUNT_USE_ITEM_COUNT);
            _shortageItemNameText.text = mItem.item_name;

            // The message shows the item name and the first entry's effect, and the attention text
            // shows cost.rest_count.
            _messageText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("milk_hall_recover_count_confirm_popup_message"), mItem.item_name, cost.cost_list[0].effect);
            _attentionText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("milk_hall_recover_count_confirm_popup_attention"), cost.rest_count);
            _shortageMessageText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("milk_hall_recover_count_confirm_popup_shortage_message"), mItem.item_name);
        }

        /// <summary>
        /// Map input is locked before the show animation so the character stays still while the
        /// popup is open.
        /// </summary>
        public override IEnumerator PlayShowAnimation()
        {
            // MEMO キャラクターがポップアップ表示中に動くのを停止させる
            MapController mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.LockInput();
            }
            yield return base.PlayShowAnimation();
        }

        /// <summary>
        /// 非表示トランジション
        /// </summary>
        public override IEnumerator PlayHideAnimation()
        {
            // Input is unlocked only once the hide animation has finished.
            yield return base.PlayHideAnimation();

            // MEMO ポップアップ非表示後にキャラクターの入力ロックを解除する
            MapController mapController = FindObjectOfType<MapController>();
            if (mapController != null)
            {
                mapController.UnlockInput();
            }
        }

        // 戻るボタン処理
        public override void OnClickBackKey()
        {
            // The back key acts like the no button: it hides the popup without calling onYesClick.
            base.OnClickBackKey();
            if (_noButton != null)
            {
                _noButton.onClick.Invoke();
            }
        }
    }
}
