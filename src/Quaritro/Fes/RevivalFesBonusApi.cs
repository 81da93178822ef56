/*
 * Requests revival fes bonus data. An id of 0 means "use the current fes", so its m_revival_fes_id
 * is read from ContentsDataManager instead.
 */
using System;

namespace Quaritro.Fes
{
    /// <summary>
    /// 復刻フェス報酬情報クラス
    /// </summary>
    public class RevivalFesBonusApi : AbstractApi
    {
        public RevivalFesBonusApi(int m_revival_fes_id = 0)
        {
            if (m_revival_fes_id == 0)
            {
                // Only the default 0 triggers this, so CurrentMFes must be set when no id is
                // passed.
                m_revival_fes_id = SingletonBehaviour<ContentsDataManager>.Instance.CurrentMFes.m_revival_fes_id;
            }
            AddPostParameter(new um<int>(m_revival_fes_id));
        }

        public override String ApiName
        {
            get { return "revivalfes/bonus"; }
        }
    }
}
