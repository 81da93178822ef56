/*
 * Fills a recycled thumbnail grid with card draw data and toggles an empty-list label. Both list
 * setters copy the input and may drop every item when each one is explicitly marked not
 * selectable. They then pass the copy to the base selector and update the label from it. A missing
 * is_selectable counts as selectable.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Card
{
	/// <summary>
	/// カードリスト表示用カスタムビュー(リサイクルスクロールを使用すること)
	/// Is_selectableのみ使用可能。選択可能状態が変更されたらRefreshすること
	/// </summary>
	public class CardListSelectorView : RecycleScrollItemSelector<BigThumbnailItemController, ThumbnailDrawData>
	{
		[SerializeField]
		private bool hideAllIfNothingIsSelectable;
		[SerializeField]
		private Text pnListIsEmptyText;

		public override bool IsSelectable(ThumbnailDrawData data)
		{
			// Null data is never selectable; a null is_selectable counts as selectable.
			return data != null ? data.is_selectable ?? true : false;
		}

		protected override void OnCreateCell(BigThumbnailItemController cell)
		{
		}

		/// <summary>
		/// カードIDからビューの内容を取得し、存在しない場合はnullを返す
		/// </summary>
		/// <param name="m_card_id"></param>
		/// <returns></returns>
		public BigThumbnailItemController GetCellByMCardID(int m_card_id)
		{
			// Searches only the cells held in the scroll's index-to-object map and returns the
			// first whose current data has a matching card id.
			foreach (var cellData in _recycleGridScroll.IndexToObjectMap)
			{
				var cell = cellData.Value.GetComponent<BigThumbnailItemController>();
				if (m_card_id == cell.currentData.m_card_id)
				{
					return cell;
				}
			}

			return null;
		}

		/// <summary>
		/// リストを設定し、カードがない場合のメッセージを更新する
		/// </summary>
		/// <param name="dataList"></param>
		/// <param name="validateSelection"></param>
		public override void SetItemList(List<ThumbnailDrawData> dataList, bool validateSelection)
		{
			// Copying keeps the Clear below from emptying the caller's list.
			var cards = new List<ThumbnailDrawData>(dataList);

			if (this.hideAllIfNothingIsSelectable)
			{
				// Items with a null is_selectable block the clearing: [false, false] becomes
				// empty, [false, null] is kept. An empty input passes All trivially.
				if (dataList.All(c => c.is_selectable.HasValue && c.is_selectable == false))
				{
					cards.Clear();
				}
			}

			// validateSelection is passed on in this overload.
			base.SetItemList(cards, validateSelection);
			// Checked on the copy, so a list cleared above shows the empty label.
			_ShowEmptyMessageIfNeeded(cards);
		}

		/// <summary>
		/// リストを設定し、カードがない場合のメッセージを更新する
		/// </summary>
		/// <param name="dataList"></param>
		public override void SetItemList(List<ThumbnailDrawData> dataList)
		{
			// Defaults validateSelection to false.
			SetItemList(dataList, false);
		}

		public override void SetItemListWithSelection(List<ThumbnailDrawData> dataList, List<ThumbnailDrawData> selectedList, bool validateSelection = false)
		{
			var cards = new List<ThumbnailDrawData>(dataList);

			if (this.hideAllIfNothingIsSelectable)
			{
				if (dataList.All(c => c.is_selectable.HasValue && c.is_selectable == false))
				{
					cards.Clear();
				}
			}

			// selectedList is passed on unfiltered, even when cards was cleared.
			base.SetItemListWithSelection(cards, selectedList, validateSelection);
			_ShowEmptyMessageIfNeeded(cards);
		}

		/// <summary>
		/// カードがない場合のメッセージを表示する
		/// </summary>
		/// <param name="cards"></param>
		void _ShowEmptyMessageIfNeeded(List<ThumbnailDrawData> cards)
		{
			if (pnListIsEmptyText == null)
			{
				return;
			}
			// The key is the current scene name in lower case plus _empty_label; a null or empty
			// result falls back to default_empty_label.
			var msg = SingletonBehaviour<ExternalTextController>.Instance.GetText(string.Format("{0}_empty_label", SceneTransitionManager.currentScene.ToString().ToLower()));
			if (string.IsNullOrEmpty(msg)) { msg = SingletonBehaviour<ExternalTextController>.Instance.GetText("default_empty_label"); }
			pnListIsEmptyText.text = msg;
			// The text is updated on every call but shown only when the filtered list is null or
			// empty.
			pnListIsEmptyText.gameObject.SetActive((cards == null || cards.Count == 0) ? true : false);
		}
	}
}
