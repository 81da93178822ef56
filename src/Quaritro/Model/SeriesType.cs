namespace Quaritro.Model
{
	/// <summary>
	/// シリーズタイプ
	/// </summary>
	public enum SeriesType
	{
		/// <summary>前後編</summary>
		sub = 0,
		/// <summary>カードシナリオ</summary>
		card = 1,
		/// <summary>期間限定イベント</summary>
		events = 2,
		/// <summary>キャンペーン</summary>
		campaign = 3,
	}
}
