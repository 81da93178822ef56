namespace RALDATOR.UI
{
    /// <summary>
    /// バックキーの押下を受け取るインターフェース
    /// </summary>
    public interface IBackKeyHandler
    {
        /// <summary>
        /// バックキーが押されたときに呼ばれます
        /// </summary>
        void OnClickBackKey();
    }
}
