using System;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_tree_pattern_nodeデータ取得用クラス
	/// </summary>
	public class MCardTreePatternNode
	{
		/// <summary>
		/// 属性名:m_card_tree_pattern_node_id
		/// 説明:M_CARD_TREEパターンノード ID
		/// </summary>
		public int m_card_tree_pattern_node_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_tree_pattern_id
		/// 説明:M_CARD_TREEパターン ID
		/// </summary>
		public int m_card_tree_pattern_id{ get; set; }
		/// <summary>
		/// 属性名:node_id
		/// 説明:ノードID
		/// </summary>
		public int node_id{ get; set; }
		/// <summary>
		/// 属性名:depth
		/// 説明:深度
		/// </summary>
		public int depth{ get; set; }
		/// <summary>
		/// 属性名:parent_node_id
		/// 説明:親ノード id
		/// </summary>
		public int parent_node_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_tree_pattern_node_release_condition_id
		/// 説明:M_CARD_TREEパターンノード解放条件 ID
		/// </summary>
		public int m_card_tree_pattern_node_release_condition_id{ get; set; }
		/// <summary>
		/// 属性名:description
		/// 説明:説明
		/// </summary>
		public string description{ get; set; }
		/// <summary>
		/// 属性名:x
		/// 説明:アドレスX
		/// </summary>
		public int x{ get; set; }
		/// <summary>
		/// 属性名:y
		/// 説明:アドレスY
		/// </summary>
		public int y{ get; set; }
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
