namespace Quaritro
{
    /// <summary>
    /// アイテムの系統（いつ使うか）
    /// </summary>
    public enum ItemCategory
    {
        /// <summary>
        /// 表に効果を出さないアイテム
        /// </summary>
        hidden = 1,

        /// <summary>
        /// 回復アイテム
        /// </summary>
        recovery = 2,

        /// <summary>
        /// 育成アイテム
        /// </summary>
        growth = 3,

        /// <summary>
        /// その他
        /// </summary>
        others = 4,
    }

    /// <summary>
    /// 石のサイズ
    /// </summary>
    public enum StoneSize
    {
        /// <summary>
        /// 小
        /// </summary>
        small = 1,

        /// <summary>
        /// 中
        /// </summary>
        middle = 2,

        /// <summary>
        /// 大
        /// </summary>
        large = 3
    }

    /// <summary>
    /// アイテムの種類
    /// </summary>
    public enum ItemType
    {
        /// <summary>
        /// 無効値
        /// </summary>
        Invalid = -1,

        /// <summary>
        /// 「課金月フクロウ」
        /// </summary>
        gem_purchase = 1,

        /// <summary>
        /// 「月フクロウ」
        /// </summary>
        gem_addition = 2,

        /// <summary>
        /// 「コンプリート月フクロウ」
        /// </summary>
        gem_handout = 3,

        /// <summary>
        /// 「無料月フクロウ」
        /// </summary>
        gem_reward = 4,

        /// <summary>
        /// 「月華石」
        /// </summary>
        gold = 5,

        /// <summary>
        /// 「楔石」
        /// </summary>
        medal = 6,

        /// <summary>
        /// 「誕生日ポイント」
        /// </summary>
        point = 7,

        /// <summary>
        /// 「回路」
        /// </summary>
        ticket = 8,

        /// <summary>
        /// 「鍵」
        /// </summary>
        key = 9,

        /// <summary>
        /// 「月の証＜赤の月紋＞」
        /// </summary>
        ap = 10,

        /// <summary>
        /// 「月の証＜緑の月紋＞」
        /// </summary>
        bp = 11,

        /// <summary>
        /// 「蒼き月の珠【小】」
        /// </summary>
        stone_red = 12,

        /// <summary>
        /// 「蒼き月の珠【中】」
        /// </summary>
        stone_blue = 13,

        /// <summary>
        /// 「蒼き月の珠【大】」
        /// </summary>
        stone_green = 14,

        /// <summary>
        /// 「輝ける蒼月の珠」
        /// </summary>
        stone_rainbow = 15,

        /// <summary>
        /// 「月の泪」
        /// </summary>
        hakoniwa_time = 16,

        /// <summary>
        /// 「月の欠片」
        /// </summary>
        hakoniwa_count = 17,

        /// <summary>
        /// 「月の日」
        /// </summary>
        event_medal = 18,

        /// <summary>
        /// 「神楽玉」後方互換用
        /// </summary>
        effect_fes = 19,

        /// <summary>
        /// 「月の証＜赤＞緑＞」
        /// </summary>
        revival_play = 20,

        /// <summary>
        /// 「月の証＜緑＞」
        /// </summary>
        effect_revival = 21,

        /// <summary>
        /// 「進化の秘玉」
        /// </summary>
        evolve = 22,

        /// <summary>
        /// ムーンストーン種類なし
        /// </summary>
        none = 99,
    }
}
