namespace Quaritro.Model
{
	// *** 警告: このファイルの内容は単純なプロパティこら生成され、上書きの可能性があり ***

	/// <summary>
	/// m_chara_detailデータ取得用クラス
	/// </summary>
	public class MCharaDetail
	{
		/// <summary>
		/// 属性名:m_chara_detail_id
		/// 説明:M_CHARA_DETAIL ID
		/// </summary>
		public int m_chara_detail_id{ get; set; }
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:M_CHARA ID
		/// </summary>
		public int m_chara_id{ get; set; }
		/// <summary>
		/// 属性名:display_m_card_id
		/// 説明:表示対象ｶｰﾄﾞ
		/// </summary>
		public int display_m_card_id{ get; set; }
		/// <summary>
		/// 属性名:first_name
		/// 説明:名前（名）
		/// </summary>
		public string first_name{ get; set; }
		/// <summary>
		/// 属性名:last_name
		/// 説明:名前（姓）
		/// </summary>
		public string last_name{ get; set; }
		/// <summary>
		/// 属性名:ruby_first_name
		/// 説明:読み（名）
		/// </summary>
		public string ruby_first_name{ get; set; }
		/// <summary>
		/// 属性名:ruby_last_name
		/// 説明:読み（姓）
		/// </summary>
		public string ruby_last_name{ get; set; }
		/// <summary>
		/// 属性名:chara_voice
		/// 説明:キャラクタCV
		/// </summary>
		public string chara_voice{ get; set; }
		/// <summary>
		/// 属性名:race
		/// 説明:種族
		/// </summary>
		public string race{ get; set; }
		/// <summary>
		/// 属性名:age
		/// 説明:年齢
		/// </summary>
		public string age{ get; set; }
		/// <summary>
		/// 属性名:birthday
		/// 説明:誕生日
		/// </summary>
		public string birthday{ get; set; }
		/// <summary>
		/// 属性名:height
		/// 説明:身長
		/// </summary>
		public string height{ get; set; }
		/// <summary>
		/// 属性名:weight
		/// 説明:体重
		/// </summary>
		public string weight{ get; set; }
		/// <summary>
		/// 属性名:job
		/// 説明:職業
		/// </summary>
		public string job{ get; set; }
		/// <summary>
		/// 属性名:favorite
		/// 説明:好きなもの
		/// </summary>
		public string favorite{ get; set; }
		/// <summary>
		/// 属性名:dislikes
		/// 説明:嫌いなもの
		/// </summary>
		public string dislikes{ get; set; }
		/// <summary>
		/// 属性名:description
		/// 説明:説明
		/// </summary>
		public string description{ get; set; }
		/// <summary>
		/// 属性名:関係者グループ名
		/// 説明:詳細情報などの表示関係者グループ分けに必要な情報（グループ名）
		/// </summary>
		public string group_name { get; set; }
		/// <summary>
		/// 属性名:intro_chara_id_01
		/// 説明:紹介時の対象ｷｬﾗｸﾀ(01)
		/// </summary>
		public int intro_chara_id_01{ get; set; }
		/// <summary>
		/// 属性名:intro_comment_01
		/// 説明:キャラ紹介コメント(01)
		/// </summary>
		public string intro_comment_01{ get; set; }
		/// <summary>
		/// 属性名:intro_chara_id_02
		/// 説明:紹介時の対象ｷｬﾗｸﾀ(02)
		/// </summary>
		public int intro_chara_id_02{ get; set; }
		/// <summary>
		/// 属性名:intro_comment_02
		/// 説明:キャラ紹介コメント(02)
		/// </summary>
		public string intro_comment_02{ get; set; }
		/// <summary>
		/// 属性名:intro_chara_id_03
		/// 説明:紹介時の対象ｷｬﾗｸﾀ(03)
		/// </summary>
		public int intro_chara_id_03{ get; set; }
		/// <summary>
		/// 属性名:intro_comment_03
		/// 説明:キャラ紹介コメント(03)
		/// </summary>
		public string intro_comment_03{ get; set; }
		/// <summary>
		/// 属性名:del_flag
		/// 説明:削除フラグ
		/// </summary>
		public bool del_flag{ get; set; }

		/// <summary>
		/// 姓名をスペースで連結したものを返す
		/// </summary>
		public string FullName
		{
			// A row with no family name shows the given name alone, without a leading space.
			get
			{
				// Empty and null last names are handled alike; first_name may still be null and is
				// then returned as is.
				if (string.IsNullOrEmpty(last_name))
				{
					return first_name;
				}
				// Family name comes first, then a single space, e.g. last "A" and first "B" give
				// "A B".
				return last_name + " " + first_name;
			}
		}

		/// <summary>
		/// 姓名をスペース無しで連結したものを返す
		/// </summary>
		public string FullNameWithoutSpace
		{
			// Same rule as FullName, but joined with no separator, so "A" and "B" give "AB".
			get
			{
				if (string.IsNullOrEmpty(last_name))
				{
					return first_name;
				}
				return last_name + first_name;
			}
		}
		
		/// <summary>
		/// フリガナの名前をスペースで連結したものを返す
		/// </summary>
		public string FullNameKana
		{
			// Reading form, following the FullName order: family reading, a space, then given
			// reading.
			get
			{
				// When the family reading is null or empty, only the given reading is returned.
				if (string.IsNullOrEmpty(ruby_last_name))
				{
					return ruby_first_name;
				}
				return ruby_last_name + " " + ruby_first_name;
			}
		}
	}
}
