namespace Quaritro.Model
{
	/// <summary>
	/// m_client_voiceデータ
	/// ログイン音声などのクライアント固有の音声を管理する
	/// </summary>
	/// <remarks>
	/// 生成系スクリプトはプロパティがアクセスが取れないので公開スキーマをクラスに記入しています.
	/// </remarks>
	public class MClientVoice
	{
		/// <summary>
		/// The setters are private, so values can only be filled from inside the class or by
		/// reflection.
		/// </summary>
		public int m_client_voice_id { get; private set; }
		/// <summary>
		/// 属性名:m_chara_id
		/// 説明:キャラクタID
		/// </summary>
		public int m_chara_id { get; private set; }
		/// <summary>
		/// 属性名:category_type
		/// 説明:カテゴリタイプ
		/// home:ログイン後ホーム表示時再生
		/// donation_start:寄付イベントバナークリック時再生
		/// donation_result:寄付イベント結果表示時再生
		/// </summary>
		public CategoryType category_type { get; private set; }
		/// <summary>
		/// 属性名:comment
		/// 説明:音声コメント
		/// </summary>
		public string comment { get; private set; }
		/// <summary>
		/// 属性名:voice_file_name
		/// 説明:音声ファイル名
		/// </summary>
		public string voice_file_name { get; private set; }
	}
}
