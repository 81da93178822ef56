namespace Quaritro.Model
{
	/// <summary>
	/// m_lot_box_detailデータ取得用クラス
	/// </summary>
	public class MLotBoxDetail : GiveBonus
	{
		// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

		/// <summary>
		/// 属性名:m_lot_box_detail_id
		/// 説明:m_lot_box_detail_id
		/// </summary>
		public int m_lot_box_detail_id{ get; set; }
		/// <summary>
		/// 属性名:m_lot_box_id
		/// 説明:m_lot_box_id
		/// </summary>
		public int m_lot_box_id{ get; set; }
		/// <summary>
		/// 属性名:odds
		/// 説明:オッズ(％)
		/// </summary>
		public int odds{ get; set; }
	}
}
