/*
 * Fills and runs a yes/no popup for spending items or gems to shorten a milk hall wait. The caller
 * sets the callbacks, then runs the SetData coroutine. SetData checks the cost and item data,
 * wires the buttons and waits for both item textures. It then fills the before and after counts,
 * and either a gem attention line or an item message with a live countdown. The show and hide
 * animations lock and unlock map input around the popup, and the yes path reaches onYesClick
 * through the popup's own hide-and-destroy.
 */
using System;
using System.Collections;
using Quaritro.Common;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.MilkHall
{
    public class MilkHallShortenTimeItemConfirmPopup : PopupBase
    {
        [SerializeField] private Button _yesButton;
        [SerializeField] private Button _noButton;
        [SerializeField] private RawImage _beforeItemImage;
        [SerializeField] private RawImage _afterItemImage;
        [SerializeField] private Text _messageText;
        [SerializeField] private Text _attentionText;
        [SerializeField] private Text _beforeCountText;
        [SerializeField] private Text _afterCountText;
        [SerializeField] private CountdownTimerText _remainTimer;

        /// <summary>はいボタンが押されたときの動作</summary>
        public Action onYesClick { private get; set; }

        /// <summary>表示完了時のコールバック</summary>
        public Action onFinishOpen { private get; set; }

        /// <summary>タイムアウト時のコールバック</summary>
        public Action onTimeOut { private get; set; }

        public Button GetYesButton()
        {
            return _yesButton;
        }

        /// <summary>
        /// remainSeconds feeds only the countdown on the item path. isTutorial disables the no
        /// button and forces the shown owned count to equal the use count, so the after count reads
        /// zero.
        /// </summary>
        public IEnumerator SetData(MilkHallCallSupportCostList costInfo, ItemDialogContentData itemData, int remainSeconds, bool isTutorial)
        {
            MItemData mItem = null;
            int mItemId = 0;

            var isGem = costInfo != null && costInfo.cost_type == MilkHallCallSupportCostType.gem;

            if (costInfo == null)
            {
                Debug.LogError("cost data is null.");
                yield break;
            }

            if (itemData != null)
            {
                mItemId = itemData.m_item_id;
                mItem = MasterDataRepository.item.FindOne(mItemId);

                if (mItem == null)
                {
                    Debug.LogError("item data is null.");
                    yield break;
                }
            }

            // shortenTime is in seconds: 60 times the per-unit effect times the units used, so an
            // effect of 5 with 3 units gives 900. It is formatted only into the item message.
            var useCount = itemData.cost_count;
            var shortenTime = 60 * costInfo.effect * useCount;

            // Listeners are cleared first so that calling SetData again does not stack handlers
            // from an earlier call.
            _yesButton.onClick.RemoveAllListeners();
            // onYesClick is passed as the callback to HideAndDestroySelf rather than called
            // directly.
            _yesButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf(() =>
                {
                    onYesClick?.Invoke();
                });
            });

            _noButton.onClick.RemoveAllListeners();
            _noButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });

            _noButton.interactable = !isTutorial;

            var beforeLoaded = false;
            var afterLoaded = false;

            // Both images stay hidden until both loads report done, so they appear together.
            _beforeItemImage.gameObject.SetActive(false);
            _afterItemImage.gameObject.SetActive(false);

            // Both images show the same item id; the before/after difference lies only in the
            // count texts.
            TextureLoader.Item.LoadOrDownload(mItemId, _beforeItemImage, () =>
            {
                beforeLoaded = true;
            });
            TextureLoader.Item.LoadOrDownload(mItemId, _afterItemImage, () =>
            {
                afterLoaded = true;
            });

            // Waits until both completion callbacks have fired; if either never fires, the
            // coroutine stays here.
            yield return new WaitUntil(() => beforeLoaded && afterLoaded);

            _beforeItemImage.gameObject.SetActive(true);
            _afterItemImage.gameObject.SetActive(true);

            // Gem costs read the gem balance, and item costs count the owned copies of the item.
            var uItemCount = isGem ? ItemManager.gem_count : ItemManager.CountOwnItems(mItemId);

            if (isTutorial)
            {
                uItemCount = useCount;
            }

            _beforeCountText.text = string.Format(ExternalTextController.Instance.GetText("milk_hall_recover_count_confirm_popup_item_count"), uItemCount);
            // The after count is owned minus used and is shown as is, with no lower bound applied.
            _afterCountText.text = string.Format(ExternalTextController.Instance.GetText("milk_hall_recover_count_confirm_popup_item_count"), uItemCount - useCount);

            // The gem branch hides the countdown and shows a fixed attention text; the item branch
            // does the reverse and hands the remaining seconds to the timer.
            if (isGem)
            {
                _messageText.text = string.Format(ExternalTextController.Instance.GetText("milkhall_force_finish_popup_text"), useCount);

                _remainTimer.gameObject.SetActive(false);
                _attentionText.gameObject.SetActive(true);
                _attentionText.text = ExternalTextController.Instance.GetText("milkhall_force_finish_popup_attention");
            }
            else
            {
                _messageText.text = string.Format(ExternalTextController.Instance.GetText("milk_hall_shorten_time_confirm_popup_message"), mItem.item_name, useCount, StringUtil.FormatSeconds(shortenTime));

                _remainTimer.gameObject.SetActive(true);
                _attentionText.gameObject.SetActive(false);
                _remainTimer.stringFormat = ExternalTextController.Instance.GetText("milk_hall_shorten_time_confirm_popup_attention");
                _remainTimer.timerFormat = ExternalTextController.Instance.GetText("format_timer");
                _remainTimer.SetRestSecond(remainSeconds, true);
            }
        }

        /// <summary>
        /// When a map exists, its input stays locked until PlayHideAnimation unlocks it.
        /// onFinishOpen fires only after the base animation finishes.
        /// </summary>
        public override IEnumerator PlayShowAnimation()
        {
            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.LockInput();
            }

            yield return base.PlayShowAnimation();

            onFinishOpen?.Invoke();
        }

        public override IEnumerator PlayHideAnimation()
        {
            yield return base.PlayHideAnimation();
            // Input is unlocked only after the base hide animation completes.
            var mapController = FindObjectOfType<MapController>();

            if (mapController != null)
            {
                mapController.UnlockInput();
            }
        }

        /// <summary>
        /// Backキー押下によるイベント
        /// </summary>
        public override void OnClickBackKey()
        {
            // The back key acts as the no button only while that button is interactable, so during
            // the tutorial it does nothing beyond the base handling.
            base.OnClickBackKey();
            if (_noButton != null && _noButton.interactable)
            {
                _noButton.onClick.Invoke();
            }
        }
    }
}
