namespace RALDATOR.UI
{
    /// <summary>
    /// アニメーション再生可能なUI要素を集めた基底インターフェース
    /// </summary>
    public interface ITransitionUIGroup
    {
        #region Interface

        /// <summary>
        /// 表示アニメーションの有無
        /// </summary>
        /// <returns>有ならtrue</returns>
        bool IsShowAnimationEnabled();

        /// <summary>
        /// 非表示アニメーションの有無
        /// </summary>
        /// <returns>有ならtrue</returns>
        bool IsHideAnimationEnabled();

        ///<summary>
        ///表示する直前の準備（例：初期化して非表示にしておく、ユーザー情報に基づいた初期化を行う、etc）
        /// </summary>
        void ReadyShow();

        /// <summary>
        ///非表示アニメーションの直前・直後の初期化（例：アニメーションのループがあるならオフにして終了に向かわせる、etc）
        /// </summary>
        void ReadyHide();

        /// <summary>
        /// 表示アニメーション再生
        /// </summary>
        /// <returns>表示アニメーションにかかった時間</returns>
        float PlayShowAnimation();

        /// <summary>
        /// 非表示アニメーション再生
        /// </summary>
        /// <returns>非表示アニメーションにかかった時間</returns>
        float PlayHideAnimation();

        #endregion Interface
    }
}
