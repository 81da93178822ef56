/*
 * Shows an item's icon and, when given a positive count, a formatted count label; the id-only
 * overload always hides the label.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.Common
{
    public class ItemThumbnail : MonoBehaviour
    {
        [SerializeField]
        RawImage _iconImage;
        [SerializeField]
        Text _countLabel;
        [SerializeField]
        GameObject _countLabelRoot;

        public void SetItemData(ItemThumbnailData data)
        {
            TextureLoader.Item.LoadOrDownload(data.m_item_id, _iconImage);

            // A count of 0 or below hides the label and leaves its previous text untouched.
            _countLabelRoot.SetActive(data.count > 0);
            if (data.count > 0) _countLabel.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("item_count"), data.count);
        }
        
        public void SetItemData(int id)
        {
            TextureLoader.Item.LoadOrDownload(id, _iconImage);

            _countLabelRoot.SetActive(false);
        }
    }
    
    public class ItemThumbnailData
    {
        public int m_item_id { get; set; }
        public int count { get; set; }
    }
}
