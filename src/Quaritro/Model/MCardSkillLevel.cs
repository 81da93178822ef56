using System;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_skill_levelデータ取得用クラス
	/// </summary>
	public class MCardSkillLevel
	{
		/// <summary>
		/// 属性名:m_card_skill_level_id
		/// 説明:M_CARD_SKILL_LEVEL ID
		/// </summary>
		public int m_card_skill_level_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_skill_id
		/// 説明:M_CARD_SKILL ID
		/// </summary>
		public int m_card_skill_id{ get; set; }
		/// <summary>
		/// 属性名:skill_level
		/// 説明:スキルレベル
		/// </summary>
		public int skill_level{ get; set; }
		/// <summary>
		/// 属性名:skill_type
		/// 説明:スキルタイプ
		/// </summary>
		public string skill_type{ get; set; }
		/// <summary>
		/// 属性名:color
		/// 説明:色テーブル設定
		/// </summary>
		public string color{ get; set; }
		/// <summary>
		/// 属性名:effect
		/// 説明:効果
		/// </summary>
		public int effect{ get; set; }
		/// <summary>
		/// 属性名:description
		/// 説明:説明
		/// </summary>
		public string description{ get; set; }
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
