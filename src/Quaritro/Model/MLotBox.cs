using System;

namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_lot_boxデータ取得用クラス
	/// </summary>
	public class MLotBox
	{
		/// <summary>
		/// 属性名:m_lot_box_id
		/// 説明:m_lot_box id
		/// </summary>
		public int m_lot_box_id{ get; set; }
		/// <summary>
		/// 属性名:name
		/// 説明:箱名
		/// </summary>
		public string name{ get; set; }
		/// <summary>
		/// 属性名:image_file_name
		/// 説明:箱絵名
		/// </summary>
		public string image_file_name{ get; set; }
		/// <summary>
		/// 属性名:start_date
		/// 説明:開始日時
		/// </summary>
		public DateTime? start_date{ get; set; }
		/// <summary>
		/// 属性名:end_date
		/// 説明:終了日時
		/// </summary>
		public DateTime? end_date{ get; set; }
	}
}
