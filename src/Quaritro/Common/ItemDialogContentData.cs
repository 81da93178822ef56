/*
 * Carries item fields for an item dialog, filled from a held item, a master item or explicit
 * values. Every constructor goes through Initialize, so each one sets the same properties. It also
 * classifies gem types and turns limit_end_date into a DateTime or a display string.
 */
using Quaritro.ItemList;
using Quaritro.Shop;

using System;

using UnityEngine;

namespace Quaritro.Common
{
	public class ItemDialogContentData
	{
		public ItemDialogContentData(UItemData data_)
		{
			// A held item passes its own count, a cost_count of 1 and its limit date, while the
			// exchange shop stays null and ExchangeCount stays 1.
			Initialize(data_.MItem.item_name, data_.item_count, data_.MItem.description, data_.m_item_id, data_.MItem.effect,
				data_.MItem.item_type, 1, data_.limit_end_date);
		}

		public ItemDialogContentData(MItemData data_)
		{
			// A master item has no holding, so count and cost are 0, and the empty date makes
			// GetLimitTime return MaxValue.
			Initialize(data_.item_name, 0, data_.description, data_.m_item_id, data_.effect, data_.item_type, 0, string.Empty);
		}

		public ItemDialogContentData(string item_name_, int item_count_, string description_,
			int m_item_id_, int effect_, ItemType item_type_, int cost_count_, string limit_end_date_, MExchangeShop mExchangeShop_ = null, int exchangeCount = 1)
		{
			Initialize(item_name_, item_count_, description_, m_item_id_, effect_, item_type_, cost_count_, limit_end_date_, mExchangeShop_, exchangeCount);
		}

		public string item_name { get; private set; }
		public int item_count { get; private set; }
		public string description { get; private set; }
		public int m_item_id { get; private set; }
		public int effect { get; private set; }
		public ItemType item_type { get; private set; }
		public int cost_count { get; private set; }
		public MExchangeShop _mExchangeShop { get; private set; }
		public int ExchangeCount { get; private set; }
		public string limit_end_date { get; private set; }

		private void Initialize(string item_name_, int item_count_, string description_, int m_item_id_, int effect_,
			ItemType item_type_, int cost_count_, string limit_end_date_, MExchangeShop mExchangeShop_ = null, int exchangeCount = 1)
		{
			item_name = item_name_;
			item_count = item_count_;
			description = description_;
			m_item_id = m_item_id_;
			effect = effect_;
			item_type = item_type_;
			cost_count = cost_count_;
			_mExchangeShop = mExchangeShop_;
			limit_end_date = limit_end_date_;
			ExchangeCount = exchangeCount;
		}

		public bool isItemTypeGem()
		{
			// These are the same four types that ItemManager sums into gem_count.
			if (item_type == ItemType.gem_addition ||
				item_type == ItemType.gem_handout ||
				item_type == ItemType.gem_purchase ||
				item_type == ItemType.gem_reward)
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		public DateTime GetLimitTime()
		{
			// An empty value and the zero timestamp both mean no limit. Any other text goes to
			// DateTime.Parse, which throws FormatException if it cannot read it.
			if (!string.IsNullOrEmpty(limit_end_date) && limit_end_date != "0000-00-00 00:00:00")
			{
				Debug.Log("this.limit_end_date = " + limit_end_date);
				return DateTime.Parse(this.limit_end_date);
			}
			else
			{
				return DateTime.MaxValue;
			}
		}

		public string GetLimitTimeString()
		{
			// MaxValue is the no-limit marker, so it becomes an empty string rather than a
			// formatted date.
			var DateTime = GetLimitTime();
			if (DateTime == DateTime.MaxValue)
			{
				return string.Empty;
			}
			else
			{
				return DateTime.ToString("yy/MM/dd HH:mm");
			}
		}
	}
}
