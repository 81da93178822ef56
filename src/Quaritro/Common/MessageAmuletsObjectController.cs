/*
 * Fills a message overlay's text and shows or hides its chain object. With a null or empty message
 * it reports an error and destroys its own GameObject instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Common
{
    /// <summary>
    /// メッセージスポンサー用の注目箇所
    /// </summary>
    public class MessageAmuletsObjectController : MonoBehaviour
    {
        /// <summary>
        /// メッセージ
        /// </summary>
        [SerializeField] private Text _messageText;

        /// <summary>
        /// 鎖オブジェクト
        /// </summary>
        [SerializeField] private GameObject _chainObject;

        /// <summary>
        /// メッセージの初期化
        /// </summary>
        public void Initialize(string message, bool isShowChain)
        {
            // With nothing to show, the overlay removes itself, so callers get no object to
            // manage.
            if (string.IsNullOrEmpty(message))
            {
                ErrorReportApi.SendClientErrorReport("message is empty, so could not initialize amulets.");
                Destroy(gameObject);
                // Returning skips the text and chain setup; Destroy takes effect at the end of the
                // frame.
                return;
            }
            _messageText.text = message;
            _chainObject.SetActive(isShowChain);
        }
    }
}
