
namespace Quaritro.Model
{
	/// <summary>
	/// ログインボーナス受け取り情報.
	/// </summary>
	public class MLoginBonusItem
	{
		/// <summary>
		/// 報酬種別
		/// </summary>
		public enum GiveType
		{
			/// <summary>
			/// Item is 0 here, unlike the other GiveType enums in this model, so values must not be
			/// mixed between them.
			/// </summary>
			item = 0,
			card = 1,
		}
				
		/// <summary>
		/// ログインボーナス内補償品ID
		/// </summary>
		public int m_login_bonus_item_id { get; set; }
	
		/// <summary>
		/// 属性名:m_login_bonus_id
		/// 説明:ログインボーナスID
		/// </summary>
		public int m_login_bonus_id { get; set; }
	
		/// <summary>
		/// 属性名:m_card_id
		/// 説明:カードID
		/// </summary>
		public int m_card_id { get; set; }
		/// <summary>
		/// 属性名:display_limit_break_flag
		/// 説明:限界突破状態での表示フラグ
		/// </summary>
		public bool display_limit_break_flag { get; set; }
	
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:キャラクタID
		/// </summary>
		public int m_chara_id { get; set; }
	
		/// <summary>
		/// 属性名:clear_login_count
		/// 説明:クリアログイン数
		/// </summary>
		public int clear_login_count { get; set; }

		/// <summary>
		/// 属性名:報酬種別
		/// 説明:報酬種別
		/// </summary>
		public GiveType give_type { get; set; }

		/// <summary>
		/// 属性名:報酬ID
		/// 説明:報酬ID
		/// </summary>
		public int give_id { get; set; }
		
		/// <summary>
		/// 属性名:報酬数
		/// 説明:報酬数
		/// </summary>
		public int give_count { get; set; }
		/// <summary>
		/// 属性名:voice_file_name
		/// 説明:音声ファイル名
		/// </summary>
		public string voice_file_name { get; set; }
		/// <summary>
		/// 属性名:chara_name
		/// 説明:キャラクタ名
		/// </summary>
		public string chara_name { get; set; }
		/// <summary>
		/// 属性名:comment
		/// 説明:コメント
		/// </summary>
		public string comment { get; set; }
	}
}
