/*
 * Builds a yes/no confirmation popup that lists the items about to be used. Initialize clones one
 * row per item id from inactive templates, each with a thumbnail and a name, and sets the message
 * text. It also wires the yes button so the popup hides and destroys itself, handing the caller's
 * action to that call as a callback. The no button and the back key both close the popup without
 * running that action.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Common
{
    /// <summary>
    /// Show and hide animations come from PopupBase; the overrides below only yield to the base
    /// coroutines.
    /// </summary>
    public class ItemUseConfirmPopup : RALDATOR.UpperView.PopupBase
    {
        /// <summary>
        /// 使用対象のアイテムを親へ表示する奴
        /// </summary>
        [SerializeField] private Transform _content;
        /// <summary>
        /// yesボタン
        /// </summary>
        [SerializeField] private Button _yesButton;
        /// <summary>
        /// noボタン
        /// </summary>
        [SerializeField] private Button _noButton;
        /// <summary>
        /// メッセージを表示するテキスト
        /// </summary>
        [SerializeField] private Text _messageText;
        /// <summary>
        /// 使用対象のアイテム表示のプレハブ
        /// </summary>
        [SerializeField] private GameObject _useItemPrototype;
        /// <summary>
        /// アイテム名表示テキスト
        /// </summary>
        [SerializeField] private Text _useItemName;
        /// <summary>
        /// アイテム画像表示用プレハブ
        /// </summary>
        [SerializeField] private GameObject _itemThumbnailProttype;

        private void Awake()
        {
            // Clearing the listeners first leaves the close handler as the only one on the no
            // button, even if Awake-time listeners were set in the inspector.
            _noButton.onClick.RemoveAllListeners();
            _noButton.onClick.AddListener(() =>
            {
                HideAndDestroySelf();
            });
        }

        /// <summary>
        /// ここのアイテムを使います。
        /// </summary>
        /// <param name="itemIdList">アイテムリスト</param>
        /// <param name="message">表示する文言</param>
        /// <param name="onYesClick">yesボタンが押されたときに行いたい処理</param>
        public void Initialize(List<int> itemIdList, string message, System.Action onYesClick)
        {
            // The template is deactivated so it never shows itself; clones copy that inactive
            // state and are switched on one by one once filled.
            _useItemPrototype.SetActive(false);
            
            foreach (var itemId in itemIdList)
            {
                // Each row is a clone of the template under _content, holding a cloned thumbnail
                // object and a cloned name Text; the Text clone brings its GameObject with it.
                GameObject newObj = Instantiate(_useItemPrototype, _content);
                GameObject itemThumb = Instantiate(_itemThumbnailProttype, newObj.transform);
                Text newName = Instantiate(_useItemName, newObj.transform);
                // The display name is taken from the master data returned by ItemManager for this
                // id.
                newName.text = ItemManager.Get(itemId).MItem.item_name;
                ItemThumbnail thumb = itemThumb.GetComponent<ItemThumbnail>();
                thumb.SetItemData(itemId);
                newObj.SetActive(true);
            }
            _messageText.text = message;

            // Replacing the listeners means only the action from the latest Initialize call runs
            // on yes.
            _yesButton.onClick.RemoveAllListeners();
            _yesButton.onClick.AddListener(() =>
            {
                // When onYesClick runs depends on HideAndDestroySelf; a null action is skipped.
                HideAndDestroySelf(() =>
                {
                    onYesClick?.Invoke();
                });
            });
        }

        public override IEnumerator PlayShowAnimation()
        {
            yield return base.PlayShowAnimation();
        }

        public override IEnumerator PlayHideAnimation()
        {
            yield return base.PlayHideAnimation();
        }

        public override void OnClickBackKey()
        {
            base.OnClickBackKey();
            // Unity's object-to-bool conversion is false for an unassigned or destroyed button, so
            // in that case only the base back-key handling runs.
            if (_noButton == true)
            {
                _noButton.onClick.Invoke();
            }
        }
    }
}
