/*
 * Confirmation popup for spending an item. SetData shows the owned count before and after the
 * cost, the description texts and the item icon. The Yes and No buttons then close the popup and
 * report true or false through the stored callback. The back key routes through the No button, so
 * it ends in the same false answer.
 */
using System.Collections.Generic;
using RALDATOR.ResourceLoader;

namespace Quaritro.Common
{
    public class ItemConsumeConfirmPopup : RALDATOR.UpperView.PopupBase
    {
        [UnityEngine.Header("Buttons")]
        [UnityEngine.SerializeField]
        public UnityEngine.UI.Button _buttonYes;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Button _buttonNo;

        [UnityEngine.Header("Labels")]
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text _discription;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text _subDiscription;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text _beforeItem;
        [UnityEngine.SerializeField]
        UnityEngine.UI.Text _afterItem;

        [UnityEngine.Header("Image")]
        [UnityEngine.SerializeField]
        List<UnityEngine.UI.RawImage> _icons;

        System.Action<bool> _onClick;

        /// <summary>
        /// No is wired once here, while Yes is wired in SetData because it needs the callback
        /// passed to that call.
        /// </summary>
        void Awake()
        {
            _buttonNo.onClick.AddListener(() =>
            {
                this.HideAndDestroySelf(() =>
                {
                    _onClick?.Invoke(false);
                });
            });
        }

        public void SetData(int m_item_id, int cost, string discription, string subDiscription = "", System.Action<bool> onClick = null)
        {
            _onClick = onClick;

            // Counts come from ItemManager's current holdings: owning 10 with a cost of 3 shows 10
            // and 7, and a cost above the holdings shows a negative after-value.
            int itemCount = ItemManager.CountOwnItems(m_item_id);
            _beforeItem.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("common_item_unit"), itemCount);
            _afterItem.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("common_item_unit"), itemCount - cost);

            _discription.text = discription;
            _subDiscription.text = subDiscription;

            foreach (var icon in _icons)
            {
                TextureLoader.Item.LoadOrDownload(m_item_id, icon);
            }

            _buttonYes.onClick.AddListener(() =>
            {
                this.HideAndDestroySelf(() =>
                {
                    onClick?.Invoke(true);
                });
            });
        }


        public override void OnClickBackKey()
        {
            base.OnClickBackKey();

            if (_buttonNo != null) _buttonNo.onClick.Invoke();
        }
    }
}
