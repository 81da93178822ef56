namespace Quaritro.Model
{
	/// <summary>
	/// 使用するキャッシュのタイプ
	/// </summary>
	public enum SQLiteRepositoryCacheType
	{
		/// <summary>キャッシュしない</summary>
		NoCache = 0,

		/// <summary>必要分のデータを保持する</summary>
		CacheOnDemand = 1,

		/// <summary>担当テーブルの全てのデータを保持する</summary>
		CacheAllFirst = 2
	}
}
