using System;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_expデータ取得用クラス
	/// </summary>
	public class MCardExp
	{
		/// <summary>
		/// 属性名:m_card_exp_id
		/// 説明:M_CARD_EXP ID
		/// </summary>
		public int m_card_exp_id{ get; set; }
		/// <summary>
		/// 属性名:card_exp_id
		/// 説明:カードEXP ID
		/// </summary>
		public int card_exp_id{ get; set; }
		/// <summary>
		/// 属性名:card_level
		/// 説明:レベル
		/// </summary>
		public int card_level{ get; set; }
		/// <summary>
		/// 属性名:need_exp
		/// 説明:次のレベルへの必要EXP
		/// </summary>
		public int need_exp{ get; set; }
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
	}
}
