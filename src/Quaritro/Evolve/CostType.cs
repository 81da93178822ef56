namespace Quaritro.Evolve
{
    /// <summary>
    /// 進化に必要な素材の種類
    /// </summary>
    public enum CostType
    {
        /// <summary>
        /// アイテム
        /// </summary>
		item
    }
}
