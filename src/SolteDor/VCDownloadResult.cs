namespace SolteDor
{
	/// <summary>
	/// ダウンロード結果の種類を示す列挙型
	/// </summary>
	public enum VCDownloadResult
	{
		#region definitions

		/// <summary>結果なし。ダウンロード未完了または開始前。</summary>
		None = 0,

		/// <summary>ダウンロード成功。</summary>
		Success = 1,

		/// <summary>ダウンロード失敗。不明なエラー。</summary>
		ErrorUnknown,

		/// <summary>ダウンロード失敗。サーバーが適切な時間内に応答しなかった。</summary>
		ErrorDownloadTimeout,

		/// <summary>ダウンロード失敗。サーバーに接続できなかった。iOSセキュリティエラー含む。</summary>
		ErrorDownloadConnect,

		/// <summary>ダウンロード失敗。ダウンロードしたファイルを端末に保存できなかった。</summary>
		ErrorStorage,

		#endregion
	}
}
