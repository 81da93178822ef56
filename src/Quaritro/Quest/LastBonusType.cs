
/*
 * Bonus kinds numbered from 1: normal, special (strike team) and with (joint battle).
 */
namespace Quaritro.Quest
{
    public enum LastBonusType
    {

        /// <summary>通常ボーナス</summary>
        normal = 1,

        /// <summary>攻略隊ボーナス</summary>
        special = 2,

        /// <summary>共闘ボーナス</summary>
        with = 3,
    }
}
