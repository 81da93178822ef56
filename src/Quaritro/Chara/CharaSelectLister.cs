/*
 * Lays out character select cells and copies its onSelect callback into each cell as it is
 * created.
 */
using System;
using RALDATOR.UI;
using Quaritro.Model;

namespace Quaritro.Chara
{
	public class CharaSelectLister : LayoutGroupItemLister<CharaSelectCell, CharaSelectCellData>
	{
		public CharaSelectLister()
		{
		}

		public Action<int> onSelect { private get; set; }

		protected override void OnCreateCell(CharaSelectCell cell)
		{
			cell.onSelect = onSelect;
		}
	}
}
