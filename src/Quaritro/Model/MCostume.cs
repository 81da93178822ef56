using System.Linq;

namespace Quaritro.Model
{
	/// <summary>
	/// m_costumeデータ取得用クラス
	/// </summary>
	public class MCostume
	{
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:M_CHARA ID
		/// </summary>
		public int m_chara_id{ get; set; }
		/// <summary>
		/// 属性名:m_costume_id
		/// 説明:着せ替え用パーツid
		/// </summary>
		public int m_costume_id;
		/// <summary>
		/// 属性名:body_mode_id
		/// 説明:M_BODY_MODE ID
		/// </summary>
		public int body_mode_id;
		/// <summary>
		/// 属性名:state_mode_id
		/// 説明:M_STATE_MODE ID
		/// </summary>
		public int state_mode_id;
		
		/// <summary>
		/// 属性名:model_file_name
		/// 説明:モデルファイル名
		/// </summary>
		public string model_file_name;
		/// <summary>
		/// 属性名:description
		/// 説明:説明
		/// </summary>
		public string description;

		/// <summary>
		/// An empty MCard stands in for "no source card", so a null check alone does not show
		/// whether a source card exists.
		/// </summary>
		private MCard _sourceCardData;

		/// <summary>
		/// 着せ替え付与ソースとなるカードを返す
		/// 通常、着せ替えがカードから解放される場合はカード情報を返し、カード以外から解放される場合(チュートリアルなど)はnullを返す
		/// </summary>
		public MCard SourceCardData
		{
			get
			{
				if (_sourceCardData != null)
				{
					return _sourceCardData;
				}
				
				// The "costume" give type and the costume id are bound in that order to the DAO's
				// parameters.
				var dao = new CharaDressUp.GetCardDataByTreeBonusDao();
				dao.AddParameter("costume");
				dao.AddParameter(m_costume_id);
				var result = dao.Read<MCard>();
				// With no match, an empty MCard is cached and returned without any error.
				if (result.Count == 0)
				{
					//カード以外から着せ替えが解放される場合はから情報を返す(エラー出さないので注意)
					_sourceCardData = new MCard();
					return _sourceCardData;
				}

				//常に先頭のカード情報を返す
				_sourceCardData = result.First();
				return _sourceCardData;
			}
		}
	}
}
