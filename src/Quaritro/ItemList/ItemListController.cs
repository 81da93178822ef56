/*
 * Runs the item list scene. On entry it sets the back button and draws the recovery category.
 * Refresh filters the stored item list by category and fades the lister view back in. ItemCell and
 * ItemListTabController call into this controller to redraw the list after a recovery or a tab
 * change.
 */
namespace Quaritro.ItemList
{
    using Quaritro.Common;
    using Quaritro.Model;
    using DG.Tweening;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class ItemListController : SceneControllerBase
    {
        [Header("Objects")]
        [SerializeField]
        private ItemListerView itemListerView;

        private List<UItemData> _itemList = new List<UItemData>();

        public override IEnumerator OnEnterScene()
        {
            yield return base.OnEnterScene();

            NavigationController.Instance.SetBackButtonCallback
            (() =>
              {
                  RALDATOR.UpperView.SceneTransitionManager.BackScene(RALDATOR.UpperView.TransitionType.BgChange);
              }
            );
            yield return GetAndRefresh();
        }

        /// <summary>
        /// Stores the ItemManager.UItemList reference in _itemList. Later tab switches through
        /// Refresh reuse that list until GetAndRefresh runs again.
        /// </summary>
        public IEnumerator GetAndRefresh(ItemCategory itemCategory = ItemCategory.recovery)
        {
            itemListerView.GetComponent<CanvasGroup>().DOFade(0.0f,0.1f);
            _itemList = ItemManager.UItemList;
            Refresh(itemCategory);
            yield break;
        }

        public void Refresh(ItemCategory showItemCategory)
        {
            // Alpha is set to 0 with a zero-length fade before the cells are rebuilt, then raised
            // to 1 over one second.
            itemListerView.GetComponent<CanvasGroup>().DOFade(0.0f, 0.0f);
            // Only items in the chosen category with item_count above 0 are listed. For example,
            // recovery items with counts 2 and 0 show just the first.
            itemListerView.SetItemList
            (
                _itemList
                    .Where(i => (i.MItem.item_category == showItemCategory) && i.item_count > 0)
                    .ToList()
            );
            itemListerView.GetComponent<CanvasGroup>().DOFade(1.0f, 1.0f);
        }
    }

    public class ItemListDto : BaseDto
    {
        public List<UItemData> item_list
        {
            get;
            set;
        }
    }
}
