using Quaritro.Card.Gacha;
using UnityEngine;

namespace Quaritro.Card
{
	/// <summary>
	/// カードの種類
	/// </summary>
	public enum CardType
	{
		/// <summary>
		/// 力
		/// </summary>
		red		= 1,
		/// <summary>
		/// 技
		/// </summary>
		green	= 2,
		/// <summary>
		/// 速
		/// </summary>
		blue	= 3,
	}

	/// <summary>
	/// カードのレア度
	/// </summary>
	public enum CardRarity
	{
		/// <summary>
		/// N
		/// </summary>
		N	= 1,

		/// <summary>
		/// R
		/// </summary>
		R	= 2,

		/// <summary>
		/// SR
		/// </summary>
		SR	= 3,

		/// <summary>
		/// SSR
		/// </summary>
		SSR	= 4,
	}

	/// <summary>
	/// 縁魂/星魂
	/// </summary>
	public enum CardSpecifyType
	{
		/// <summary>
		/// 縁魂/星魂でもプチでもない
		/// </summary>
		none = 1,

		/// <summary>
		/// プチ
		/// </summary>
		petit = 2,

		/// <summary>
		/// 縁魂/星魂
		/// </summary>
		normal = 3,

		/// <summary>
		/// 縁魂
		/// </summary>
		tower_n = 4,

		/// <summary>
		/// スペシャル縁魂
		/// </summary>
		tower_r = 5,

		/// <summary>
		/// 大金星縁魂
		/// </summary>
		tower_sr = 6,

		/// <summary>
		/// 超越者縁魂
		/// </summary>
		tower_ssr = 7,
	}

	/// <summary>
    /// カードのステータスタイプ
    /// </summary>
	public enum CardStatusType
    {
		/// <summary>
		/// ステータスタイプ: none
		/// </summary>
		none = 0,

		/// <summary>
		/// ステータスタイプ: レベル
		/// </summary>
		level = 1,

		/// <summary>
		/// ステータスタイプ: 力
		/// </summary>
		power = 2,

		/// <summary>
		/// ステータスタイプ: 技
		/// </summary>
		tech = 3,

		/// <summary>
		/// ステータスタイプ: 速
		/// </summary>
		speed = 4,

        /// <summary>
        /// ステータスタイプ: 力技速
        /// </summary>
        total = 5
    }

	/// <summary>
	/// カード情報ソートタイプ
	/// </summary>
	public enum CardSortType
	{
		/// <summary>
		/// 入手日
		/// </summary>
		GetDate,

		/// <summary>
		/// レベル
		/// </summary>
		Level,

		/// <summary>
        /// 総合値
		/// </summary>
		Total,

		/// <summary>
		/// おすすめ
		/// </summary>
		Recommended,

		/// <summary>
        /// 力値
		/// </summary>
		Power,

		/// <summary>
        /// 技値
		/// </summary>
		Tech,

		/// <summary>
        /// 速値
		/// </summary>
		Speed,
	}

	/// <summary>
	/// デフォルトサムネイルタイプ
	/// </summary>
	public enum DefaultThumbnailType
	{
		/// <summary>
		/// 画像無し
		/// </summary>
		NoImage		= 0,

		/// <summary>
		/// 画像未設定
		/// </summary>
		NotSet		= 1,

		/// <summary>
		/// データ未取得
		/// </summary>
		Unknown		= 2,
	}
}
