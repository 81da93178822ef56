namespace Quaritro.Quest
{
    /// <summary>
    /// タブが表示している吹き出しの種別
    /// </summary>
    public enum TabBadgeType
    {
        /// <summary>吹き出しを隠す</summary>
        none = 0,

        /// <summary>未プレイ</summary>
        notice = 1,

        /// <summary>未開拓</summary>
        locking = 2
    }
}
