using SolteDor;

namespace Quaritro
{
    /// <summary>
    /// プッシュ通知の補助処理
    /// </summary>
    public static class LocalPushHelper
    {
        /// <summary>
        /// プッシュ通知を設定する
        /// </summary>
        /// <param name="message">表示するメッセージ</param>
        /// <param name="time">通知時間</param>
        /// <param name="tag">パラメータ</param>
        public static void ReserveLocalPush(string message, int time, int tag)
        {
            VCPlugin.ReserveLocalPush(message, time, tag);
        }

        /// <summary>
        /// プッシュ通知をキャンセルする
        /// </summary>
        /// <param name="tag"></param>
        public static void CancelLocalPush(int tag)
        {
            VCPlugin.CancelLocalPush(tag);
        }

        /// <summary>
        /// プッシュ通知をキャンセルする
        /// </summary>
        public static void CancelAllLocalPush()
        {
            // Only tags 1 to 10 are cancelled. Pushes reserved with any other tag stay scheduled.
            for (var i = 1; i <= 10; i++)
            {
                VCPlugin.CancelLocalPush(i);
            }
        }
    }
}
