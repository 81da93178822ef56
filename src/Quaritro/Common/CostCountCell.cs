/*
 * Shows how many of one item the player owns, as a comma-separated number, and loads that item's
 * icon.
 */
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;

namespace Quaritro.Common
{
    public class CostCountCell : MonoBehaviour
    {
        [SerializeField] private Text _countText;
        [SerializeField] private RawImage _itemImage;

        public void Initialize(int id)
        {
            _countText.text = StringUtil.CreateCommaSeparatedNumber(ItemManager.CountOwnItems(new int[] { id }).ToString());
            _itemImage.gameObject.SetActive(false);
            // The image stays hidden until a texture arrives; the callback returns early if the
            // load gave no texture or the image reference is gone.
            TextureLoader.Item.LoadOrDownload(id, texture =>
            {
                if (texture == null || _itemImage == null)
                    return;

                _itemImage.texture = texture;
                _itemImage.gameObject.SetActive(true);
            });
        }
    }
}
