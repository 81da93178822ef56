using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Model
{
	/// <summary>
	/// m_fesデータ取得用クラス
	/// </summary>
	public class MFes
	{
		// フェスのタイプ
		public enum FesType
		{
			/// <summary>
			/// The member names are compared as strings with fes_type, so renaming them changes the
			/// matching.
			/// </summary>
			exchange,		// カード交換所
			tower,			// カード強化
		}
		// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

		/// <summary>
		/// 属性名:m_fes_id
		/// 説明:M_FES ID
		/// </summary>
		public int m_fes_id{ get; set; }
		
		/// <summary>
		/// Stays 0 until a matching revival row is found; it is never reset to 0 afterwards.
		/// </summary>
		int _revivalFesId = 0;
		/// <summary>
		/// 復刻フェスの場合、復刻前の大元のフェスのm_fesIdが入る
		/// 取得できなかった場合は0が入っている
		/// </summary>
		public int m_revival_fes_id
		{
			get {
				// Runs the repository scan again on every read while isRevival is true.
				if (isRevival)
				{
					
					// Matches on original_m_fes_id and takes the first match found.
					var revivalFes =  MasterDataRepository.revivalFes.FindAll().FirstOrDefault(d => d.original_m_fes_id == m_fes_id);
					if (revivalFes != null)
					{
						_revivalFesId = revivalFes.m_revival_fes_id;
					}
				}

				return _revivalFesId;
			}
		}
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:M_CHARA ID
		/// </summary>
		public int m_chara_id{ get; set; }
		/// <summary>
		/// 属性名:fes_type
		/// 説明:フェス種別
		/// </summary>
		public string fes_type { get; set; }

		/// <summary>
		/// 属性名:name
		/// 説明:フェス名
		/// </summary>
		public string name{ get; set; }
		/// <summary>
		/// 属性名:appeal_m_card_id_list
		/// 説明:アピールカードID
		/// </summary>
		public string appeal_m_card_id_list{ get; set; }
		/// <summary>
		/// 属性名:story_line
		/// 説明:物語在庫
		/// </summary>
		public string story_line{ get; set; }
		/// <summary>
		/// 属性名:prologue_flag
		/// 説明:プロローグフラグ
		/// </summary>
		public bool prologue_flag{ get; set; }
		/// <summary>
		/// 属性名:start_date
		/// 説明:開始日
		/// </summary>
		public DateTime? start_date{ get; set; }
		/// <summary>
		/// 属性名:play_start_date
		/// 説明:プレイ開始日
		/// </summary>
		public DateTime? play_start_date{ get; set; }
		/// <summary>
		/// 属性名:play_end_date
		/// 説明:プレイ終了日
		/// </summary>
		public DateTime? play_end_date{ get; set; }
		/// <summary>
		/// 属性名:end_date
		/// 説明:終了日
		/// </summary>
		public DateTime? end_date{ get; set; }

		/// <summary>
		/// Cached on first read, so changing isRevival afterwards does not reload the list.
		/// </summary>
		List<FesPointBonus> _fesPointBonuses;
		public List<FesPointBonus> FesPointBonuses
		{
			get
			{
				if (_fesPointBonuses == null)
				{
					// A revival festival loads its bonuses under the revival id, and the DAO is
					// told about the revival mode.
					var fesId = this.isRevival ? m_revival_fes_id : m_fes_id;
					var dao = new FesPointBonusGetDao(isRevival);
					dao.AddParameter(fesId);
					_fesPointBonuses = dao.Read<FesPointBonus>().ToList();
				}

				return _fesPointBonuses;
			}
		}

		List<MFesRankingBonus> _mFesRankingBonuses;
		public List<MFesRankingBonus> MFesRankingBonuses
		{
			get
			{
				if (_mFesRankingBonuses == null)
				{
					// Ranking bonuses always use m_fes_id, even for a revival festival.
					var dao = new MFesRankingBonusGetDao();
					dao.AddParameter(m_fes_id);
					_mFesRankingBonuses = dao.Read<MFesRankingBonus>().ToList();
				}

				return _mFesRankingBonuses;
			}
		}

		public bool isFesTypeTower
		{
			get
			{
				// A null or empty type counts as not tower.
				if (string.IsNullOrEmpty(this.fes_type))
				{
					return false;
				}

				// The comparison is ordinal and case-sensitive against "tower".
				return this.fes_type.Equals(FesType.tower.ToString());
			}
		}

		/// <summary>
		/// 復活フェスか(遷移用)
		/// </summary>
		public bool isRevival { get; set; }
	}
}
