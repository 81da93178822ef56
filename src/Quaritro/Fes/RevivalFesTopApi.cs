/*
 * Requests top data for a revival fes, keyed by a revival fes id.
 */
using System;

namespace Quaritro.Fes
{
    /// <summary>
    /// 復刻フェストップ情報取得APIクラス
    /// </summary>
    public class RevivalFesTopApi : AbstractApi
    {
        public RevivalFesTopApi(int fesId)
        {
            // Expects the revival id, not the original fes id. The connect helper may pass 0 when
            // no mapping exists.
            AddPostParameter(new um<int>(fesId));
        }

        public override String ApiName
        {
            get { return "revivalfes/top"; }
        }

        /// <summary>
        /// ダミーjsonファイル名取得
        /// </summary>
        public override String DummyJsonFileName
        {
            get { return base.DummyJsonFileName; }
        }
    }
}
