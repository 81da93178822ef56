/*
 * Holds one character's detail response: bond level and experience, home character and home
 * status, and album and usage data. It also provides the character's master records, looked up
 * lazily. The MChara and MCharaDetail properties read m_chara_id on first access and cache the
 * result, so m_chara_id must be set before either is read.
 */
using Quaritro.Album;
using Quaritro.Home;
using Quaritro.Model;

namespace Quaritro.CharaDetail {
    public class CharaDetailDto : BaseDto {
        public class CharaIntimacy {
            public class Intimacy {
                public int current { get; set; }
                public int max { get; set; }
            }

            public class IntimacyExp {
                public int current { get; set; }
                /// <summary>
                /// The controller treats this as a percentage, with the slider maximum at 100.
                /// </summary>
                public int progress { get; set; }
                public int max { get; set; }
            }

            public Intimacy intimacy { get; set; }
            public IntimacyExp intimacy_exp { get; set; }
        }

        public class HomeStatus {
            public int home_m_chara_id { get; set; }
        }


        public int m_chara_id { get; set; }
        public CharaIntimacy chara_intimacy { get; set; }
        public HomeCharaDto home_chara { get; set; }
        public HomeStatus home_status { get; set; }
        public AlbumDto album { get; set; }
        public UsedDto used { get; set; }


        private MChara _mChara;

        public MChara MChara {
            get {
                if (_mChara == null) {
                    _mChara = MasterDataRepository.chara.FindOne(m_chara_id);
                }

                return _mChara;
            }
        }

        private MCharaDetail _mCharaDetail;

        public MCharaDetail MCharaDetail {
            get {
                if (_mCharaDetail == null) {
                    var dao = new MCharaDetailGetDao();
                    dao.AddParameter(this.m_chara_id);
                    // Takes the first row, so a detail row must exist for m_chara_id.
                    _mCharaDetail = dao.Read<MCharaDetail>()[0];
                }

                return _mCharaDetail;
            }
        }
    }
}
