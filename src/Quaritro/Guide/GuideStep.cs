/*
 * Guide step codes: Finish is 0, Start 1 and NotStart 9.
 */
using UnityEngine;


namespace Quaritro.Guide
{
    /// <summary>
    /// ガイドの終了
    /// </summary>
    public enum GuideStep
    {
        Finish       = 0,
        Start        = 1,
        NotStart     = 9,
    }
}
