namespace Quaritro.Model
{
	/// <summary>
	/// m_fes_point_bonusデータ取得用クラス
	/// </summary>
	public class MFesPointBonus : GiveBonus
	{
		// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

		/// <summary>
		/// 属性名:m_fes_point_bonus_id
		/// 説明:M_FES_POINT_BONUS ID
		/// </summary>
		public int m_fes_point_bonus_id{ get; set; }
		/// <summary>
		/// 属性名:m_fes_id
		/// 説明:M_FES ID
		/// </summary>
		public int m_fes_id{ get; set; }
		/// <summary>
		/// 属性名:need_point
		/// 説明:必要P
		/// </summary>
		public int need_point{ get; set; }
		/// <summary>
		/// 属性名:loop_flag
		/// 説明:ループフラグ
		/// </summary>
		public bool loop_flag{ get; set; }
	}
}
