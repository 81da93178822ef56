namespace Quaritro.Fes
{
    /// <summary>
    /// 種類
    /// </summary>
    public enum TowerEventStageType
    {
        /// <summary>
        /// 「ビギナー級」
        /// </summary>
        light = 0,

        /// <summary>
        /// 「専門級」
        /// </summary>
        middle = 1,

        /// <summary>
        /// 「マスター級」
        /// </summary>
        advanced = 2,

        /// <summary>
        /// 「オーバー級」
        /// </summary>
        heavy = 3
    }
}
