/*
 * Area categories main, evolve, weekly and events (0–3), plus none (4) for a hidden area that is
 * not transitioned to.
 */
using Quaritro.Quest.Main;

namespace Quaritro.Model
{
    public enum AreaCategory
    {
        /// <summary>メインエリア</summary>
        main = 0,

        /// <summary>進化エリア</summary>
        evolve = 1,

        /// <summary>週替わりエリア</summary>
        weekly = 2,

        /// <summary>イベントエリア</summary>
        events = 3,

        /// <summary>非表示エリア(遷移しないエリア)</summary>
        none = 4,
    }
}
