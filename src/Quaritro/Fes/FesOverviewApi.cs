/*
 * Builds the overview request for a fes and the play request for a revival fes. The overview
 * request posts both ids every time. It picks its endpoint by whether the revival id is nonzero.
 * The play request copies its cost parameters out of a previously fetched overview DTO.
 */
using System;

namespace Quaritro.Fes
{
    public class FesOverviewApi : AbstractApi
    {
        bool _isRevival = false;
        public FesOverviewApi(int m_fes_id, int revival_fes_id)
        {
            // A nonzero revival id selects the revival endpoint. For example, (5, 0) calls
            // "fes/overview" and (5, 2) calls "revivalfes/overview".
            _isRevival = (revival_fes_id != 0);
            AddPostKeyValue("m_fes_id", m_fes_id);
            AddPostKeyValue("m_revival_fes_id", revival_fes_id);
        }

        public override String ApiName
        {
            get { return (_isRevival) ? "revivalfes/overview" : "fes/overview"; }
        }

        /// <summary>
        /// ダミーjsonファイル名取得
        /// </summary>
        public override String DummyJsonFileName
        {
            get { return base.DummyJsonFileName; }
        }
    }

    public class RevivalEventPlayApi : AbstractApi
    {
        public RevivalEventPlayApi(FesOverviewDto overviewDto)
        {
            // If the popup or cost info is missing, an error report is sent and the request is
            // left with no post parameters.
            if (overviewDto == null || overviewDto.play_popup_info == null || overviewDto.play_popup_info.play_cost_info == null)
            {
                ErrorReportApi.SendClientErrorReport("necessary data is null, so could not add revival event play api post parameter.");
                return;
            }

            AddPostKeyValue("m_revival_fes_id", overviewDto.fesOverviewData.m_revival_fes_id);
            AddPostKeyValue("cost_type", overviewDto.play_popup_info.play_cost_info.cost_type);
            AddPostKeyValue("cost_id", overviewDto.play_popup_info.play_cost_info.cost_id);
            AddPostKeyValue("cost_count", overviewDto.play_popup_info.play_cost_info.cost_count);
        }

        public override String ApiName
        {
            get { return "revivalfes/play"; }
        }
    }
}
