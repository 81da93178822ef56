using UnityEngine;

namespace Quaritro.ScriptEngine
{
    /// <summary>
    /// ストーリー終了のステータス
    /// </summary>
    public enum StoryEndStatus
    {
        /// <summary>完了</summary>
        FINISH,
        /// <summary>スキップ</summary>
        SKIP,
        /// <summary>中断</summary>
        BREAK,
    }
}
