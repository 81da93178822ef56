using UnityEngine;

namespace Quaritro.Shop
{
    /// <summary>
    /// 支払い方法
    /// </summary>
    public enum CostType
    {
        #region We -Constants

        /// <summary>石</summary>
        gem = 0,

        /// <summary>ガチャメダル</summary>
        medal = 1,

        /// <summary>アイテム</summary>
        item,

        /// <summary>支払い</summary>
        pay,

        #endregion
    }
}
