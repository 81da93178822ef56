/*
 * Scenario track of content: main scenario (0), or sub scenario one (1) or two (2).
 */
using Quaritro.Quest.Main;

namespace Quaritro.Model
{
    public enum MainSub
    {
        /// <summary>メインシナリオ</summary>
        main = 0,
        /// <summary>サブシナリオ1</summary>
        sub1 = 1,
        /// <summary>サブシナリオ2</summary>
        sub2 = 2,
    }
}
