
namespace Quaritro.Model
{
	/// <summary>
	/// m_chara_intimacy_bonusデータ取得用クラス
	/// </summary>
	public class MCharaIntimacyBonus
	{
		/// <summary>
		/// 報酬種別
		/// </summary>
		public enum GiveType
		{
			/// <summary>
			/// These numbers are mapped from master data, so existing values must stay as they are.
			/// </summary>
			release_route = 1,
			voice = 2,
			item = 3,
			card = 4,
		}
		
		/// <summary>
		/// 属性名:m_chara_intimacy_bonus_id
		/// 説明:M_CHARA_INTIMACY_BONUS ID
		/// </summary>
		public int m_chara_intimacy_bonus_id{ get; set; }
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:M_CHARA ID
		/// </summary>
		public int m_chara_id{ get; set; }
		/// <summary>
		/// 属性名:condition_intimacy
		/// 説明:到達Lv
		/// </summary>
		public int condition_intimacy{ get; set; }
		/// <summary>
		/// 属性名:give_type
		/// 説明:報酬種別
		/// </summary>
		public GiveType give_type{ get; set; }
		/// <summary>
		/// 属性名:give_id
		/// 説明:報酬id
		/// </summary>
		public int give_id{ get; set; }
		/// <summary>
		/// 属性名:give_count
		/// 説明:報酬数
		/// </summary>
		public int give_count{ get; set; }
		/// <summary>
		/// 属性名:description
		/// 説明:説明（管理用）
		/// </summary>
		public string description{ get; set; }
		/// <summary>
		/// 属性名:del_flag
		/// 説明:削除フラグ
		/// </summary>
		public int del_flag{ get; set; }

		/// <summary>
		/// The chara lookup is cached per instance after it first returns a non-null value.
		/// </summary>
		private MChara _mChara;
		public MChara MChara
		{
			get
			{
				// A null result is not cached, so a missing chara is looked up again on each
				// access.
				if(_mChara == null)
				{
					_mChara = MasterDataRepository.chara.FindOne(m_chara_id);
				}
				return _mChara;
			}
		}
	}
}
