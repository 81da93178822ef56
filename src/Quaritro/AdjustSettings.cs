namespace Quaritro
{
	/// <summary>
	/// 計測イベントの送信口。計測 SDK (Adjust) はこの環境では何も送らないため、各イベントは受け取るだけです。
	/// </summary>
	public static class AdjustSettings
	{
		/// <summary>初回起動 (ユーザー作成) </summary>
		public static void TrackEventVID() { }

		/// <summary>起動</summary>
		public static void TrackEventWakeUp() { }

		/// <summary>チュートリアル完了</summary>
		public static void TrackEventTutorialEnd() { }

		/// <summary>有償ジェムでのガチャ</summary>
		public static void TrackEventGemGacha() { }

		/// <summary>バトル</summary>
		public static void TrackEventBattle() { }

		/// <summary>フェスのバトル</summary>
		public static void TrackEventBattleFes() { }

		/// <summary>初回購入</summary>
		public static void TrackEventFirstPurchase() { }

		/// <summary>購入</summary>
		public static void TrackEventPurchase() { }

		/// <summary>サーバーから受け取ったトークンと価格での購入計測</summary>
		public static void AdjustStandardPurchaseSend(string adjustToken, string price) { }
	}
}
