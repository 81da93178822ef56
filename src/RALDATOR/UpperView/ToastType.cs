/*
 * Where a toast appears: the screen center or the header.
 */
namespace RALDATOR.UpperView
{
    public enum ToastType
    {
        /// <summary>中央</summary>
        Center,

        /// <summary>ヘッダー</summary>
        Header,
    }
}
