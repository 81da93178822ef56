using System.Collections.Generic;

namespace Quaritro.Card
{
	/// <summary>
	/// カードのソート方いのベースクラス
	/// </summary>
	public abstract class AbstractCardSort : IComparer<CardSummaryDto>
	{
		/// <summary>
		/// ソートの種類を返す。
		/// </summary>
		/// <value>The type of the sort.</value>
		public abstract CardSortType SortType
		{
			get;
		}

		/// <summary>
		/// カード同士を比較する
		/// </summary>
		/// <param name="baseCard">Base card.</param>
		/// <param name="targetCard">Target card.</param>
		public abstract int Compare (CardSummaryDto baseCard, CardSummaryDto targetCard);
	}
}
