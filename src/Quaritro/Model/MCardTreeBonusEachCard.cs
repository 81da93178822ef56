namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_tree_bonus_each_cardデータ取得用クラス
	/// </summary>
	public class MCardTreeBonusEachCard
	{
		/// <summary>
		/// 属性名:m_card_tree_bonus_each_card_id
		/// 説明:M_CARD_TREE_BONUS_EACH_CARD ID
		/// </summary>
		public int m_card_tree_bonus_each_card_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_id
		/// 説明:M_CARD ID
		/// </summary>
		public int m_card_id{ get; set; }
		/// <summary>
		/// 属性名:give_type
		/// 説明:報酬種別
		/// </summary>
		public string give_type{ get; set; }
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
		/// 属性名:m_card_tree_pattern_node_release_condition_id
		/// 説明:M_CARD_TREEパターンノード解放条件 ID
		/// </summary>
		public int m_card_tree_pattern_node_release_condition_id{ get; set; }
		/// <summary>
		/// 属性名:card_level
		/// 説明:カードレベル
		/// </summary>
		public int card_level{ get; set; }
		/// <summary>
		/// 属性名:bonus_cost_id
		/// 説明:B_CARD_BONUS_COST ID
		/// </summary>
		public int bonus_cost_id{ get; set; }
		/// <summary>
		/// 属性名:icon_file_name
		/// 説明:アイコン画像
		/// </summary>
		public string icon_file_name{ get; set; }
	}
}
