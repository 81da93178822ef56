namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_layoutデータ取得用クラス
	/// </summary>
	public class MCardLayout
	{
		/// <summary>
		/// 属性名:m_card_layout_id
		/// 説明:M_CARD_LAYOUT ID
		/// </summary>
		public int m_card_layout_id;
		/// <summary>
		/// 属性名:m_card_id
		/// 説明:M_CARD ID
		/// </summary>
		public int m_card_id;
		/// <summary>
		/// 属性名:limit_break_flag
		/// 説明:リミットブレイクフラグ
		/// </summary>
		public bool limit_break_flag;
		/// <summary>
		/// 属性名:face_pos_x
		/// 説明:顔位置X
		/// </summary>
		public int face_pos_x;
		/// <summary>
		/// 属性名:face_pos_y
		/// 説明:顔位置Y
		/// </summary>
		public int face_pos_y;
		/// <summary>
		/// 属性名:body_pos_x
		/// 説明:身体位置X
		/// </summary>
		public int body_pos_x;
		/// <summary>
		/// 属性名:body_pos_y
		/// 説明:身体位置Y
		/// </summary>
		public int body_pos_y;
		/// <summary>
		/// 属性名:face_size
		/// 説明:顔サイズ
		/// </summary>
		public int face_size;
	}
}
