using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_link_skillデータ取得用クラス
	/// </summary>
	public class MCardLinkSkill
	{
		/// <summary>
		/// 属性名:m_card_link_skill_id
		/// 説明:M_CARD_LINK_SKILL ID
		/// </summary>
		public int m_card_link_skill_id{ get; set; }
		/// <summary>
		/// 属性名:skill_type
		/// 説明:スキルタイプ
		/// </summary>
		public string skill_type{ get; set; }
		/// <summary>
		/// 属性名:skill_name
		/// 説明:スキル名
		/// </summary>
		public string skill_name{ get; set; }
		/// <summary>
		/// 属性名:description
		/// 説明:説明
		/// </summary>
		public string description{ get; set; }
		/// <summary>
		/// 属性名:effect_comment
		/// 説明:効果コメント
		/// </summary>
		public string effect_comment{ get; set; }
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
		/// <summary>
		/// Cached on first access and never refreshed, so conditions loaded later from the
		/// repository are not seen by this instance.
		/// </summary>
		private List<MCardLinkSkillCondition> _conditions;
		
		public List<MCardLinkSkillCondition> MCardLinkSkillConditions
		{
			get
			{
				if (_conditions == null)
				{
					// Scans every condition row and keeps those whose m_card_link_skill_id matches
					// this skill; an unmatched skill yields an empty list, not null.
					_conditions = MasterDataRepository.cardLinkSkillCondition.FindAll()
						.Where(d => d.m_card_link_skill_id == this.m_card_link_skill_id)
						.ToList();
				}
				return _conditions;
			}
		}
	}
}
