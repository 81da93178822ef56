namespace RALDATOR.UpperView
{
    public enum UpperViewLayer
    {
        /// <summary>
        /// Comments give the scene hosting each layer; Toast and Alert are the only ones listed for
        /// TopScene.
        /// </summary>
        GlobalMenu, // グローバルメニュー / OutGameScene
        Popup,      // ポップアップ / OutGameScene or InGameScene
        Tutorial,   // チュートリアル / InGameScene
        Transition, // トランジション / InGameScene
        Loading,    // ローディング / InGameScene
        Toast,      // トースト / InGameScene or OutGameScene or TopScene
        Alert,      // アラート / InGameScene or OutGameScene or TopScene
    }
}
