/*
 * Holds one m_card_skill row and lazily loads its level rows through MCardSkillLevelGetDao, keyed
 * by m_card_skill_id and cached per instance; MaxSkillLevel and MaxMCardSkillLevel then derive the
 * highest skill_level and the row that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_skillデータ取得用クラス
	/// </summary>
	public class MCardSkill
	{
		/// <summary>
		/// 属性名:m_card_skill_id
		/// 説明:M_CARD_SKILL ID
		/// </summary>
		public int m_card_skill_id{ get; set; }
		/// <summary>
		/// 属性名:name
		/// 説明:スキル名
		/// </summary>
		public string name{ get; set; }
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

		private List<MCardSkillLevel> _mCardSkillLevels;
		
		public List<MCardSkillLevel> MCardSkillLevels
		{
			get
			{
				// An empty result is cached as an empty list rather than null, so the query runs
				// once per instance.
				if (_mCardSkillLevels == null)
				{
					var dao = new MCardSkillLevelGetDao();
					dao.AddParameter(m_card_skill_id);
					_mCardSkillLevels = dao.Read<MCardSkillLevel>().ToList();

				}

				return _mCardSkillLevels;
			}
		}

		public int MaxSkillLevel
		{
			get
			{
				// With no level rows this logs and returns 0 instead of letting Max throw on an
				// empty sequence.
				if (MCardSkillLevels == null || MCardSkillLevels.Count == 0)
				{
					Debug.LogError("MCardSkillLevelがありません.m_card_skill_id: " + m_card_skill_id);
					return 0;
				}
				return MCardSkillLevels.Max(sl => sl.skill_level);
			}
		}

		public MCardSkillLevel MaxMCardSkillLevel
		{
			get
			{
				// Levels 1, 2 and 3 give the row with level 3; with no rows, First throws
				// InvalidOperationException.
				return MCardSkillLevels.First(sl => sl.skill_level == MaxSkillLevel);
			}
		}
	}
}
