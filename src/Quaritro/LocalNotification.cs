namespace Quaritro {
    /// <summary>
    /// ローカルプッシュ情報
    /// </summary>
    public class LocalNotification
    {
        /// <summary>
        /// アクションタイプ
        /// </summary>
        public enum ActionType
        {
            /// <summary>
            /// プッシュ通知セット
            /// </summary>
            set,
            /// <summary>
            /// プッシュ通知キャンセル
            /// </summary>
            cancel,
        }

        /// <summary>
        /// プッシュ通知アクションタイプ
        /// </summary>
        public ActionType action { get; set; }
        /// <summary>
        /// プッシュ通知種別ID
        /// </summary>
        public int type { get; set; }
        /// <summary>
        /// 表示メッセージ
        /// </summary>
        public string message { get; set; }
        /// <summary>
        /// 通知タイミング
        /// </summary>
        public int delay { get; set; }

    }
}
