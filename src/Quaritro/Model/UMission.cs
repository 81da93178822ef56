/*
 * Holds a user's progress on one mission, including counts, status and an optional end date. It
 * exposes a sort key derived from status and lazily resolves the matching master mission record.
 */
namespace Quaritro.Model
{
    public class UMission
    {
        private MMission _mMission;
        public int m_mission_id { get; set; }
        public int clear_count { get; set; }
        public int need_count { get; set; }
        public int status { get; set; }
        public System.DateTime? end_date { get; set; }

        public UMission()
        {
        }

        /// <summary>
        /// 実行したやつが出るので
        /// </summary>
        public int Order
        {
            get
            {
                // Worked mapping: status 1 gives 0 (sorted first), 0 gives 2 (last), and 9 or any
                // other value gives 1.
                switch (status)
                {
                    case 0:
                        return 2;
                    case 1:
                        return 0;
                    case 9:
                    default:
                        return 1;
                }
            }
        }

        public MMission MMission
        {
            get
            {
                // The lookup result is cached, but a null result from FindOne is looked up again
                // on the next read.
                if (_mMission == null)
                {
                    _mMission = MasterDataRepository.mission.FindOne(m_mission_id);
                }

                return _mMission;
            }
        }
    }
}
