/*
 * Requests one page of the fes ranking. The fes id is read from ContentsDataManager, so the
 * current fes must be set before construction.
 */
using System;

namespace Quaritro.Fes
{
    public class FesRankingApi : AbstractApi
    {
        public FesRankingApi(int page)
            : base()
        {
            // Sends the current fes id together with the requested page.
            AddPostParameter(new uj<int, int>(SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_fes_id, page));
        }

        public override String ApiName
        {
            get { return "fes/ranking"; }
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
