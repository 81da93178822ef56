/*
 * Read-only back key settings: an on switch and the key used in the editor.
 */
using UnityEngine;

namespace RALDATOR.UI
{
    /// <summary>
    /// バックキーの設定値
    /// </summary>
    public static class BackKeySettings
    {
        public static readonly bool EnableBackKey = true;

        public static readonly KeyCode BackKeyOnEditor = KeyCode.Escape;
    }
}
