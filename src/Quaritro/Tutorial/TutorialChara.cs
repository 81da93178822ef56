using UnityEngine;

namespace Quaritro.Tutorial
{
    /// <summary>
    /// チュートリアルガチャで使用するフレンドキャラ
    /// </summary>
    public enum TutorialChara
    {
        /// <summary>
        /// none is 0, so an unset value selects no character; the members after it are numbered
        /// implicitly from 1.
        /// </summary>
        none,

        //【ライブ女子側】
        /// <summary>ai_00_aa</summary>
        ai00aa,
        /// <summary>ai_00_ab</summary>
        ai00ab,
        /// <summary>ai_00_ba</summary>
        ai00ba,
        /// <summary>ai_00_cd</summary>
        ai00cd,
        /// <summary>ai_00_hd</summary>
        ai00hd,

        /// <summary>kk_00_aa</summary>
        kk00aa,

        /// <summary>nn_00_aa</summary>
        nn00aa,
        /// <summary>nn_00_ac</summary>
        nn00ac,
        /// <summary>nn_00_ad</summary>
        nn00ad,
        /// <summary>nn_00_ae</summary>
        nn00ae,
        /// <summary>nn_00_af</summary>
        nn00af,

        //【中の人側】
        /// <summary>oj_00_ba</summary>
        oj00ba,
        /// <summary>oj_00_bb</summary>
        oj00bb,
        /// <summary>oj_00_bc</summary>
        oj00bc,

        /// <summary>oj_00_fe</summary>
        oj00fe,

        /// <summary>oj_00_ha</summary>
        oj00ha,
        /// <summary>oj_00_hb</summary>
        oj00hb,
        /// <summary>oj_00_he</summary>
        oj00he,
    }
}
