namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_card_param_detailデータ取得用クラス
	/// </summary>
	public class MCardParamDetail
	{
		/// <summary>
		/// 属性名:m_card_param_detail_id
		/// 説明:M_CARD_PARAM_DETAIL ID
		/// </summary>
		public int m_card_param_detail_id{ get; set; }
		/// <summary>
		/// 属性名:m_card_param_id
		/// 説明:M_CARD_PARAM ID
		/// </summary>
		public int m_card_param_id{ get; set; }
		/// <summary>
		/// 属性名:evolve_count
		/// 説明:進化回数
		/// </summary>
		public int evolve_count{ get; set; }
		/// <summary>
		/// 属性名:min_params
		/// 説明:パラメータの最低値
		/// </summary>
		public string min_params{ get; set; }
		/// <summary>
		/// 属性名:max_params
		/// 説明:レベルMAXの際のパラメータ
		/// </summary>
		public string max_params{ get; set; }
	}
}
