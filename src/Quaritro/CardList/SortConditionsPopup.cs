/*
 * Popup that lists every OrderByType and WhereType member as a toggle cell, tracks the chosen pair
 * in _orderBy and _where, and applies the pair on close. Cells are cloned from template cells into
 * their toggle groups and labelled from each member's DescriptionAttribute, with the current value
 * turned on. On close, the pair goes to the sort callback when one is given, and otherwise to the
 * CardListController found in the scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;
using Quaritro.Card;
using Quaritro.Card.CardList;
using System.Reflection;
using System.ComponentModel;

namespace Quaritro.CardList
{
	public class SortConditionsPopup : PopupBase
	{
		[SerializeField]
		private SortConditionCell sortConditionCellOrderBy;
		[SerializeField]
		private SortConditionCell sortConditionCellWhere;

		[SerializeField]
		private ToggleGroup tggOrderBy;
		[SerializeField]
		private ToggleGroup tggWhere;

		[SerializeField]
		private Button pbClose;

		private OrderByType _orderBy = OrderByType.Rarity;
		private WhereType _where = WhereType.All;


		public void Initialize(OrderByType orderBy, WhereType where, Action<OrderByType,WhereType> sort = null)
		{
			_orderBy = orderBy;
			_where = where;

			string[] names;
			FieldInfo fi;
			DescriptionAttribute da;

			// ソートタイプ
			names = Enum.GetNames(typeof(OrderByType));
			// Each enum member must carry a DescriptionAttribute; otherwise da is null and reading
			// Description throws.
			foreach (string name in names)
			{
				var value = EnumUtil.Parse<OrderByType>(name);
				fi = typeof(OrderByType).GetField(name);
				da = (DescriptionAttribute)Attribute.GetCustomAttribute(fi,typeof(DescriptionAttribute));
				string currentName = Enum.GetName(typeof(OrderByType), _orderBy);
				var cell = Instantiate(sortConditionCellOrderBy, tggOrderBy.transform);
				// value is declared inside the loop, so each cell's callback captures its own
				// member. The callback ignores isOn and stores that member on any change, so the
				// last change to fire sets _orderBy.
				cell.Set((name == currentName), da.Description, (isOn) => { this._orderBy = value; });
				cell.gameObject.SetActive(true);
			}

			// 絞り込みタイプ
			names = Enum.GetNames(typeof(WhereType));

			foreach (string name in names)
			{
				var value = EnumUtil.Parse<WhereType>(name);
				fi = typeof(WhereType).GetField(name);
				da = (DescriptionAttribute)Attribute.GetCustomAttribute(fi,typeof(DescriptionAttribute));
				string currentName = Enum.GetName(typeof(WhereType), _where);
				var cell = Instantiate(sortConditionCellWhere, tggWhere.transform);
				// Same capture rule as the order cells: the last cell change to fire sets _where.
				cell.Set((name == currentName), da.Description, (isOn) => { this._where = value; });
				cell.gameObject.SetActive(true);
			}

			pbClose.onClick.AddListener(() => 
				{
					if (sort == null)
					{
						// With no callback, as when CardListController opens the popup, the first
						// CardListController found in the scene receives the result.
						FindObjectOfType<CardListController>().Sort(_orderBy, _where);
					}
					else
					{
						sort(_orderBy, _where);
					}
					this.HideAndDestroySelf();
				});
		}

		public override void OnClickBackKey()
		{
			// The back key closes through pbClose, so the current choice is applied just as it
			// would be on a tap.
			base.OnClickBackKey();

			if (pbClose != null)
				pbClose.onClick.Invoke();
		}
	}
}
