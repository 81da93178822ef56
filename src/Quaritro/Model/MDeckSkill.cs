using System;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***
	/// <summary>
	/// 属性名:m_deck_skill_id
	/// 説明:M_DECK_SKILL ID
	/// 属性名:m_chara_id
	/// 説明:M_CHARA ID
	/// 属性名:count
	/// 説明:何回に1回発動するか
	/// 属性名:effect
	/// 説明:効果(%)
	/// 属性名:effect_type
	/// 説明:スキル種別 battle(バトル中の効果)か event(フェス開始演出)
	/// 属性名:skill_name
	/// 説明:スキル名
	/// 属性名:skill_comment
	/// 説明:スキルコメント
	/// 属性名:effect_comment
	/// 説明:効果コメント
	/// 属性名:del_flag
	/// 説明:削除フラグ
	/// 属性名:start_date
	/// 説明:開始日
	/// 属性名:end_date
	/// 説明:終了日
	/// </summary>
	public class MDeckSkill
	{
		public int m_deck_skill_id{ get; set; }
		/// <summary>
		/// m_fes_id is not listed in the summary above but is still a mapped column.
		/// </summary>
		public int m_fes_id{ get; set; }
		public int m_chara_id{ get; set; }
		public int count{ get; set; }
		public int effect{ get; set; }
		
		/// <summary>
		/// Holds a string such as battle or event, not an enum, so values are compared as text.
		/// </summary>
		public string effect_type{ get; set; }

		public string skill_name{ get; set; }
		public string skill_comment{ get; set; }
		public string effect_comment{ get; set; }
		
		public bool del_flag{ get; set; }
		
		/// <summary>
		/// Nullable; a null date means the column was not set.
		/// </summary>
		public DateTime? start_date{ get; set; }
		public DateTime? end_date{ get; set; }
	}
}
