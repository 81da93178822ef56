using System;
using Quaritro.Card;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_rareデータ取得用クラス
	/// </summary>
	public class MCardRare
	{
		/// <summary>
		/// 断界突破回数によるレベルMAX(Lv70)までの不足しているレベル上限値
		/// </summary>
		public const int INCREASE_IN_MAX_LEVEL_PER_LIMIT_BREAK = 5;
		
		/// <summary>
		/// 属性名:m_card_rare_id
		/// 説明:M_CARD_RARE ID
		/// </summary>
		public int m_card_rare_id{ get; set; }
		/// <summary>
		/// 属性名:rare
		/// 説明:レアリティ
		/// </summary>
		public CardRarity rare{ get; set; }
		/// <summary>
		/// 属性名:base_price
		/// 説明:基本価格
		/// </summary>
		public int base_price{ get; set; }
		/// <summary>
		/// 属性名:max_level
		/// 説明:最大レベル
		/// </summary>
		public int max_level{ get; set; }
		/// <summary>
		/// 属性名:max_limit_break
		/// 説明:最大限界突破数
		/// </summary>
		public int max_limit_break{ get; set; }
		/// <summary>
		/// 属性名:del_flag
		/// 説明:削除フラグ
		/// </summary>
		public bool del_flag{ get; set; }
		/// <summary>
		/// 属性名:reg_date
		/// 説明:登録日
		/// </summary>
		public DateTime? reg_date{ get; set; }
		/// <summary>
		/// 属性名:update_date
		/// 説明:更新日
		/// </summary>
		public DateTime? update_date{ get; set; }

		//レアリティが増えて下限値が増やされたとしてもSRまでは成長上限は維持しておきたいので
		//レアリティごとにマスタで渡させず、処理上で枝業より計算するようにしておく(強弱モードのみ利用)
		/// <summary>
		/// 断界突破回数による不足しているレベル上限値を加味したMAXレベルをレアリティとランクから算出して返す
		/// 断界突破していないカードはこのメソッドを通さずmax_levelを参照する
		/// </summary>
		public int GetMaxLevelConsideredLimitBreak(int limitBreakCount)
		{
			// A count above max_limit_break is reported and the plain max_level is returned
			// instead of a computed value.
			if (limitBreakCount > max_limit_break)
			{
				ErrorReportApi.SendClientErrorReport("limit break count is too large, so could not calculate max level.");
				return max_level;
			}
			// Each missing limit break lowers the cap by 5. Example: max_level 70, max_limit_break
			// 4, count 2 gives 70 - (4 - 2) * 5 = 60.
			return max_level - (max_limit_break - limitBreakCount) * INCREASE_IN_MAX_LEVEL_PER_LIMIT_BREAK;
		}
	}
}
