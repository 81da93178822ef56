/*
 * Phase of a touch or mouse input; None is -1 for no event, and Began through Canceled take 0 to
 * 4, the same values as Unity's TouchPhase.
 */
namespace RALDATOR.UI
{
    public enum TouchOrMousePhase
    {
        /// <summary>イベントが存在しない</summary>
        None = -1,

        /// <summary>押し始め</summary>
        Began = 0,

        /// <summary>移動中</summary>
        Moved = 1,

        /// <summary>静止中</summary>
        Stationary = 2,

        /// <summary>離した</summary>
        Ended = 3,

        /// <summary>キャンセル</summary>
        Canceled = 4,
    }
}
