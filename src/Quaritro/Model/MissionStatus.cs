/*
 * Mission progress: not cleared, cleared, then cleared with its reward already received.
 */
using UnityEngine;

namespace Quaritro.Model
{
    public enum MissionStatus
    {
        not_clear = 0,      // 未クリア
        clear = 1,          // クリア
        cleared = 2        // クリア報酬取得済み
    }
}
