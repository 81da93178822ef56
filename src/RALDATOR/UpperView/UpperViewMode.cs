/*
 * How an upper view treats input behind it: modeless lets it through, modal blocks it, popup may
 * do either.
 */
namespace RALDATOR.UpperView
{
    public enum UpperViewMode
    {
        /// <summary>モードレス。背面のViewの操作を防がない。あくまで見せ要素。</summary>
        Modeless,

        /// <summary>モーダル。内部でリソースロードなど、終了を厳密に待つため、背景の操作を不可にする。</summary>
        Modal,

        /// <summary>ポップアップ。実装するも、背景の操作を可にするか不可にするかは選べる。</summary>
        Popup,
    }
}
