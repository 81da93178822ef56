namespace Quaritro.Card.DeckEdit
{
	/// <summary>
	/// 編成のカテゴリ
	/// </summary>
	public enum DeckCategory
	{
		/// <summary>
		/// お気に入り用
		/// </summary>
		favorite = 1,

		/// <summary>
		/// クエスト用
		/// </summary>
		quest = 2,

		/// <summary>
		/// バトル用
		/// </summary>
		battle = 3,

		/// <summary>
		/// 箱庭用
		/// </summary>
		hakoniwa = 4,

		/// <summary>
		/// 縁魂回廊/星魂回廊用
		/// </summary>
		tower = 5
	}
}
