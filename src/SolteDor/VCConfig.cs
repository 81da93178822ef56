using System;

namespace SolteDor
{
	/// <summary>
	/// API 通信の設定値。サーバーの場所は環境変数 API_ENDPOINT から読みます。
	/// </summary>
	public static class VCConfig
	{
		/// <summary>API の接続先 (例: http://127.0.0.1:PORT/)。</summary>
		public static string API_ENDPOINT
		{
			get { return Environment.GetEnvironmentVariable("API_ENDPOINT") ?? ""; }
		}

		/// <summary>API 通信のタイムアウト (秒)。</summary>
		public const int SET_TIME_OUT = 15;

		/// <summary>
		/// レスポンスの error.error_status のうち、通常の API エラーとは別に扱うもの。
		/// </summary>
		public enum ERROR_CODE
		{
			/// <summary>引き継ぎ済みのユーザー (AbstractApi.VCATErrorCode.TransferedUser と同じ値)。</summary>
			Transferred = 1003,
			/// <summary>メンテナンス中。</summary>
			Maintenance = 9001,
			/// <summary>一部機能のメンテナンス中。</summary>
			MaintenanceParts = 9002,
			/// <summary>アプリの強制アップデートが必要。</summary>
			ForceUpdate = 9003,
		}
	}
}
