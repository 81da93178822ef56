namespace RALDATOR.UpperView
{
    /// <summary>
    /// モーダルまたはポップアップ
    /// </summary>
    public interface IModalView
    {
        #region Methods

        /// <summary>
        /// モーダル背景をタップしたときに呼ばれます
        /// </summary>
        void OnTapBackground();

        #endregion Methods
    }
}
