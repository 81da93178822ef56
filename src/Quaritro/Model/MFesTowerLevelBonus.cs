namespace Quaritro.Model
{
	/// <summary>
	/// m_fes_tower_level_bonusデータ取得用クラス
	/// 達成報酬のみで消化する
	/// </summary>
	public class MFesTowerLevelBonus : GiveBonus
	{
		// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

		/// <summary>
		/// 属性名:m_fes_tower_level_bonus_id
		/// 説明:m_fes_tower_level_bonus　ID
		/// </summary>
		public int m_fes_tower_level_bonus_id{ get; set; }
		/// <summary>
		/// 属性名:m_fes_tower_level_id
		/// 説明:M_FES_TOWER_LEVEL ID
		/// </summary>
		public int m_fes_tower_level_id{ get; set; }
		/// <summary>
		/// 属性名:receive_comment
		/// 説明:ボーナス受け取りコメント
		/// </summary>
		public string receive_comment{ get; set; }
		/// <summary>
		/// 属性名:start_date
		/// 説明:ボーナス配布開始日時
		/// </summary>
		public string start_date{ get; set; }
		/// <summary>
		/// 属性名:end_date
		/// 説明:ボーナス配布終了日時
		/// </summary>
		public string end_date{ get; set; }
	}
}
