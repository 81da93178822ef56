using UnityEngine;

namespace Quaritro.Home
{
    /// <summary>
    /// ログインボーナスの種類
    /// </summary>
    public enum LoginBonusType
    {
        #region 定数

        /// <summary>通常</summary>
        loop = 0,
        /// <summary>期間限定</summary>
        limited = 1,

        #endregion 定数
    }
}
