using System;
using UnityEngine;
using RALDATOR.UI;


namespace RALDATOR.UpperView
{
    /// <summary>
    /// The callback is set-only; implementers keep it and call it when every toast has finished.
    /// </summary>
    public interface IToastContainer
    {
        /// <summary>
        /// Toast完了時のコールバック
        /// </summary>
        /// <value>The on complete all message.</value>
        Action onCompleteAllMessage { set; }

        /// <summary>
        /// GameObject
        /// </summary>
        /// <value>The game object.</value>
        GameObject gameObject { get; }

        /// <summary>
        /// Toastメッセージの表示
        /// </summary>
        /// <param name="info">Info.</param>
        void ShowMessage(ToastInfo info);

        /// <summary>
        /// 全てのトーストを削除
        /// </summary>
        void HideAllMessage();
    }
}
