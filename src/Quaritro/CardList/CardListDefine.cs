using System.ComponentModel;

namespace Quaritro.CardList
{
	/// <summary>
    /// カード一覧の絞り込み条件
	/// </summary>
	public enum WhereType
	{
		/// <summary>
        /// 条件なし
		/// </summary>
		[Description("全て")]
		All = 1,

		/// <summary>
        /// 力属性
		/// </summary>
		[Description("力属性")]
		Power = 2,

		/// <summary>
        /// 技属性
		/// </summary>
		[Description("技属性")]
		Tech = 3,

		/// <summary>
        /// 速属性
		/// </summary>
		[Description("速属性")]
		Speed = 4,

		/// <summary>
        /// 「暁」
		/// </summary>
		[Description("暁の組")]
		Akatsuki = 5,

		/// <summary>
        /// 「暮」
		/// </summary>
		[Description("暮の組")]
		Kure = 6,

		/// <summary>
        /// 「宵」
		/// </summary>
		[Description("宵の組")]
		Yoi = 7,
	}

	/// <summary>
    /// カード一覧のソート条件
	/// </summary>
	public enum OrderByType
	{
		/// <summary>
        /// 「レア度」
		/// </summary>
		[Description("レア度")]
		Rarity = 1,

		/// <summary>
        /// 「LV」
		/// </summary>
		[Description("LV")]
		Level = 2,

		/// <summary>
        /// 「入手日」
		/// </summary>
		[Description("入手日")]
		GetDateTime = 3,

		/// <summary>
        /// 「成長の道」
		/// </summary>
		[Description("成長の道")]
		CardTreeAchievementRate = 4,

		/// <summary>
        /// 「覚醒回数」
		/// </summary>
		[Description("覚醒回数")]
		LimitBreakCount = 5,

		/// <summary>
        /// 「力」
		/// </summary>
		[Description("力")]
		Power = 6,

		/// <summary>
        /// 「技」
		/// </summary>
		[Description("技")]
		Tech = 7,

		/// <summary>
        /// 「速」
		/// </summary>
		[Description("速")]
		Speed = 8,

		/// <summary>
        /// 「総合値」
		/// </summary>
		[Description("総合値")]
		TotalAttributes = 9,

		/// <summary>
        /// 「キャラ順」
		/// </summary>
		[Description("キャラ順")]
		Character = 10,
	}
}
