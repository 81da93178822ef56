using UnityEngine;

namespace Quaritro.Story.Card
{
    /// <summary>
    /// ストーリーの概要
    /// </summary>
    public enum StoryOtherCategory
    {
        /// <summary> カード </summary>
        Card,
        /// <summary> クエスト </summary>
        Quest
    }
}
