using System;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_treeデータ取得用クラス
	/// </summary>
	public class MCardTree
	{
		/// <summary>
		/// 属性名:m_card_tree_id
		/// 説明:M_CARD_TREE ID
		/// </summary>
		public int m_card_tree_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_tree_pattern_id
		/// 説明:M_CARD_TREEパターン ID
		/// </summary>
		public int m_card_tree_pattern_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_tree_bonus_id
		/// 説明:M_CARD_TREE_BONUS ID
		/// </summary>
		public int m_card_tree_bonus_id{ get; set; }
		/// <summary>
		/// 属性名:total_give_params
		/// 説明:总获得的参数
		/// </summary>
		public string total_give_params{ get; set; }
		/// <summary>
		/// 属性名:description
		/// 説明:説明
		/// </summary>
		public string description{ get; set; }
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
		/// Not cached: every access queries the repository again and builds a new list.
		/// </summary>
		public List<MCardTreePatternNode> MCardTreePatternNodes
		{
			get
			{
				// Nodes are looked up by the pattern id, not by the tree id.
				return  MasterDataRepository.cardTreePatternNodes.Find(m_card_tree_pattern_id).ToList();
			}
		}
	}
}
