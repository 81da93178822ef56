/*
 * Holds the player's item holdings in a lazily created single instance behind static methods.
 * InitalizeList and UpdateList merge server lists by m_item_id, note which ids changed count,
 * attach the master rows loaded by RequestMasterData, and then run the callbacks registered for
 * each id. The counting helpers and the gem, medal and point properties sum item_count over
 * matching entries. Readers get Clone results rather than the stored entries.
 */
using Quaritro.ItemList;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

namespace Quaritro
{
	public class ItemManager
	{
		static ItemManager _instance;
		List<UItemData> _uItemList = new List<UItemData>();
		IList<MItemData> _mItemList = null;

		/// <summary>
		/// Maps an item id to every action registered for it; entries only grow until
		/// ResetOnChangeCallback replaces the whole map.
		/// </summary>
		Dictionary<int, List<Action>> _onChangeCallbackDic = new Dictionary<int, List<Action>>();

		private static ItemManager Instance
		{
			get
			{
				if (_instance != null) return _instance;
				_instance = new ItemManager();
				return _instance;
			}
		}

		public static void InitalizeList(List<UItemData> itemList_)
		{
			Instance.InitalizeItemListImp(itemList_);
		}

		public static void UpdateList(List<UItemData> itemList_)
		{
			Instance.UpdateItemListImp(itemList_);
		}

		public static UItemData Get(int m_item_id)
		{
			var box = Instance._uItemList.Where(i => i.m_item_id == m_item_id).ToList();
			if (box.Count > 0)
			{
				return (UItemData)box[0].Clone();
			}

			return null;
		}

		public static int CountOwnItems(params ItemType[] itemTypes)
		{
			// Type-based counts read MItem.item_type, so they depend on SetMasterData having
			// attached master rows.
			return Instance._uItemList.Where(i => itemTypes.Contains(i.MItem.item_type)).Sum(i => i.item_count);
		}

		public static int CountOwnItems(params int[] itemIds)
		{
			return Instance._uItemList.Where(i => itemIds.Contains(i.m_item_id)).Sum(i => i.item_count);
		}

		public static int CountOwnItemsByItemTypeAndEffectValue(ItemType itemType, int effectValue)
		{
			return Instance._uItemList.Where(i => i.MItem.item_type == itemType && i.MItem.effect == effectValue).Sum(i => i.item_count);
		}


		/// <summary>
		/// Paid plus free covers the four gem types; for example, 120 purchased and 30 rewarded
		/// gems give 150.
		/// </summary>
		public static int gem_count
		{
			get
			{
				return payed_gem_count + free_gem_count;
			}
		}

		public static int payed_gem_count
		{
			get
			{
				return CountOwnItems(ItemType.gem_purchase);
			}
		}

		public static int free_gem_count
		{
			get
			{
				return CountOwnItems(
					ItemType.gem_addition,
					ItemType.gem_handout,
					ItemType.gem_reward);
			}
		}

		public static int medal_count
		{
			get
			{
				return CountOwnItems(ItemType.medal);
			}
		}

		public static int point_count
		{
			get
			{
				return CountOwnItems(ItemType.point);
			}
		}

		public static void RequestMasterData()
		{
			// Master rows can load before or after holdings, since both this method and
			// UpdateItemListImp call SetMasterData.
			Instance._mItemList = Quaritro.Model.MasterDataRepository.item.FindAll().ToList();
			Instance.SetMasterData();
		}

		public static List<UItemData> UItemList
		{
			get
			{
				List<UItemData> itemList = new List<UItemData>();

				foreach (UItemData data in Instance._uItemList)
				{
					itemList.Add((UItemData)data.Clone());
				}

				return itemList;
			}
		}

		private void UpdateItemListImp(List<UItemData> itemList_)
		{
			if (this._uItemList == null)
			{
				this._uItemList = new List<UItemData>();
			}

			var changeItemList = new List<int>();
			foreach (UItemData itemData_ in itemList_)
			{
				// The change check must run before UpdateItem overwrites the entry: owning 3 and
				// receiving 5 flags the id, while receiving 3 does not.
				var ownedCount = CountOwnItems(itemData_.m_item_id);
				if (ownedCount != itemData_.item_count)
				{
					changeItemList.Add(itemData_.m_item_id);
				}

				UpdateItem(itemData_);
			}

			SetMasterData();

			Debug.Log("ItemManager : Count = " + _uItemList.Count);

			InvokeOnChangeCallback(changeItemList);
		}

		private void UpdateItem(UItemData item_)
		{
			for (int i = 0; i < this._uItemList.Count; i++)
			{
				if (item_.m_item_id == this._uItemList[i].m_item_id)
				{
					// Replacing the first match in place keeps one stored entry per id.
					this._uItemList[i] = (UItemData)item_.Clone();
					Debug.Log("ItemManager : Update Item[ " + this._uItemList[i].m_item_id + " ] Count = " + this._uItemList[i].item_count);
					return;
				}
			}

			this._uItemList.Add((UItemData)item_.Clone());
			Debug.Log("ItemManager : Add Item[ " + item_.m_item_id + " ] Count = " + item_.item_count);
		}

		private void InitalizeItemListImp(List<UItemData> itemList_)
		{
			Debug.Log("ItemManager : Initialize");
			if (this._uItemList == null)
			{
				this._uItemList = new List<UItemData>();
			}

			// After clearing, every incoming item with a nonzero count is flagged as changed,
			// since its prior count reads as 0.
			this._uItemList.Clear();

			UpdateItemListImp(itemList_);
		}

		private void SetMasterData()
		{
			if (Instance._mItemList == null) return;

			foreach (var uitem in _uItemList)
			{
				// Ids with no master row keep whatever MItem they already had.
				if (Instance._mItemList.Where(i => i.m_item_id == uitem.m_item_id).FirstOrDefault() != null)
				{
					uitem.MItem = Instance._mItemList.Where(i => i.m_item_id == uitem.m_item_id).FirstOrDefault();
				}
			}
		}

		public static void DrawCountAndKeepLatest(Text textObject, string format = null, params int[] itemIds)
		{
			// A null, empty or {0}-less format falls back to plain "{0}", so the text always
			// includes the count.
			format = (string.IsNullOrEmpty(format) || !format.Contains("{0}")) ? "{0}" : format;
			Action action = () =>
			{
				if (textObject == null) return;
				textObject.text = string.Format(format, CountOwnItems(itemIds).CreateCommaSeparatedNumber());
			};
			// Runs once now for the current value, then again whenever any of the given ids
			// changes count.
			action();

			SetOnChangeCallback(action, itemIds);
		}

		public static void SetOnChangeCallback(Action onChange, params int[] itemIds)
		{
			foreach (var item in itemIds)
			{
				if (!Instance._onChangeCallbackDic.ContainsKey(item))
				{
					Instance._onChangeCallbackDic.Add(item, new List<Action>());
				}

				var list = Instance._onChangeCallbackDic[item];
				list.Add(onChange);
				Instance._onChangeCallbackDic[item] = list;
			}
		}

		private void InvokeOnChangeCallback(List<int> itemList)
		{
			// A callback registered under several changed ids runs once for each of them.
			if (_onChangeCallbackDic.Count <= 0 || itemList.Count <= 0) return;

			foreach (var item in itemList)
			{
				if (!_onChangeCallbackDic.ContainsKey(item)) continue;

				var actions = _onChangeCallbackDic[item];
				foreach (var action in actions)
				{
					action();
				}
			}
		}

		public static void ResetOnChangeCallback()
		{
            if (Instance._onChangeCallbackDic.Count < 0) return;

			// Replacing the map drops every registration, including DrawCountAndKeepLatest labels,
			// which then stop updating.
			Instance._onChangeCallbackDic = new Dictionary<int, List<Action>>();
		}
	}
}
