namespace RALDATOR.UpperView
{
    /// <summary>
    /// ローディングの種類
    /// </summary>
    public enum LoadingType
    {
        /// <summary>
        /// Default is the only member and has value 0.
        /// </summary>
        Default, // 基本タイプ
    }
}
