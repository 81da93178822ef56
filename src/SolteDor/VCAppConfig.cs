using System;

namespace SolteDor
{
	/// <summary>
	/// アプリ全体の設定値。サーバーの場所は環境変数 API_ENDPOINT から読みます。
	/// </summary>
	public static class VCAppConfig
	{
		/// <summary>ダウンロードコンテンツの取得元 (末尾の / なし)。</summary>
		public static string SOLTEDOR_DOWNLOAD_API_DLC_URL_ROOT
		{
			get { return (Environment.GetEnvironmentVariable("API_ENDPOINT") ?? "").TrimEnd('/'); }
		}

		/// <summary>BGM の切り替えをクロスフェードで行うか。</summary>
		public const bool USE_CROSS_FADE = true;
	}
}
