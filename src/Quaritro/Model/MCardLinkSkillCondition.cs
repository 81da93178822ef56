using System;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_link_skill_conditionデータ取得用クラス
	/// </summary>
	public class MCardLinkSkillCondition
	{
		/// <summary>
		/// 属性名:m_card_link_skill_condition_id
		/// 説明:M_CARD_LINK_SKILL_CONDITION ID
		/// </summary>
		public int m_card_link_skill_condition_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_link_skill_id
		/// 説明:M_card_link_skill ID
		/// </summary>
		public int m_card_link_skill_id{ get; set; }
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:ｷｬﾗｸﾀ
		/// </summary>
		public int m_chara_id{ get; set; }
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
