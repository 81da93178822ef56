using UnityEngine;

namespace Quaritro.MilkHall
{
    /// <summary>
    /// ミルクホールのサポートキャラ呼び出しコスト種別
    /// </summary>
    public enum MilkHallCallSupportCostType
    {
        #region 定数

        /// <summary>石</summary>
        gem = 0,
		/// <summary>アイテム</summary>
		item = 1,

        #endregion 定数

    }
}
