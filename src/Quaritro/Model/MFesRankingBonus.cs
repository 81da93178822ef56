namespace Quaritro.Model
{
	/// <summary>
	/// m_fes_ranking_bonusデータ取得用クラス
	/// </summary>
	public class MFesRankingBonus : GiveBonus
	{
		/// <summary>
		/// 属性名:m_fes_ranking_bonus_id
		/// 説明:M_FES_RANKING_BONUS ID
		/// </summary>
		public int m_fes_ranking_bonus_id{ get; set; }
		/// <summary>
		/// 属性名:m_fes_id
		/// 説明:M_FES ID
		/// </summary>
		public int m_fes_id{ get; set; }
		/// <summary>
		/// 属性名:rank_min
		/// 説明:Rank下限
		/// </summary>
		public int rank_min{ get; set; }
		/// <summary>
		/// 属性名:rank_max
		/// 説明:Rank上限
		/// </summary>
		public int rank_max{ get; set; }
	}
}
