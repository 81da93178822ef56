/*
 * Story groupings; sub covers several series kinds, and events and campaign continue implicitly at
 * 3 and 4.
 */
using UnityEngine;

namespace Quaritro.Story
{
    /// <summary>
    /// [メイン/サブ/アザー/イベント]のストーリー分類
    /// </summary>
    public enum StoryPartCategory
    {
        main = 0,
        sub = 1,          //前後編・カードシナリオ・期間限定イベント・キャンペーン
        other = 2,
        events,
        campaign,
    }
}
