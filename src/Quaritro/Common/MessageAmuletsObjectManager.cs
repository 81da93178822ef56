/*
 * Loads the message overlay prefab from Resources and places one copy inside a given grid, sized
 * to match it. It then hands the message and chain flag to the copy's Initialize.
 */
using UnityEngine;

namespace Quaritro.Common
{
    /// <summary>
    /// フォールスのオブジェクト管理系
    /// </summary>
    public class MessageAmuletsObjectManager
    {
        /// <summary>
        /// メッセージ注目要素表示
        /// </summary>
        /// <param name="grid">親グリッド</param>
        /// <param name="message">表示するメッセージ</param>
        /// <param name="isShowChain">鎖オブジェクト表示有無</param>
        public void ShowAmuletsMessageObject(Transform grid, string message, bool isShowChain)
        {
            // Load returns null when the asset is missing or lacks this component; that case is
            // reported and nothing is created.
            var prefab = Resources.Load<MessageAmuletsObjectController>("Prefabs/Common/MessageAmuletsObject");
            if( prefab == null )
            {
                ErrorReportApi.SendClientErrorReport("prototype is null, so could not show amulets.");
                return;
            }
            MessageAmuletsObjectController newObj = Object.Instantiate(prefab, grid);
            // Copying sizeDelta makes the overlay the same size as the grid; both objects need a
            // RectTransform.
            newObj.GetComponent<RectTransform>().sizeDelta = grid.GetComponent<RectTransform>().sizeDelta;
            // For an empty message, Initialize destroys the new copy again.
            newObj.Initialize(message, isShowChain);
        }
    }
}
