/*
 * Holds the data shapes for album responses, along with DressDto logic that joins master
 * background and BGM tables, read through DAOs, with the user's own entries held in the background
 * and bgm lists. For backgrounds, every master row becomes a BackgroundDto, and a row takes the
 * user's read flag and is marked acquired when the user list has the same id. Exactly one row is
 * then marked as set at home, and the rows are bucketed into groups found in the master group
 * table. BGM follows the same join in a single pass.
 */
using Quaritro.CharaDetail;
using Quaritro.CharaDressUp.Background;
using static Quaritro.CharaDressUp.Background.BackgroundItemCell;
using Quaritro.CharaDressUp.BGM;
using static Quaritro.CharaDressUp.BGM.BGMItemCell;
using Quaritro.CharaDressUp;
using Quaritro.Album.Illust;
using Quaritro.Album.Voice;
using Quaritro.Album.Card;
using System.Collections.Generic;
using System.Linq;

namespace Quaritro.Album
{
    public class AlbumListDto : CharaDetailDto
    {
    }

    public class UsedDto
    {
        public int m_background_id { get; set; }
        public int m_bgm_id { get; set; }
        public int m_costume_id { get; set; }
    }

    public class AlbumDto
    {
        public CommonAlbumDto common_album { get; set; }
        public CharaAlbumDto chara_album { get; set; }
    }

    public class CharaAlbumDto
    {
        public int m_chara_id { get; set; }
        public DressDto dress { get; set; }
        public List<AlbumIllustDto> illust { get; set; }
        public List<AlbumVoiceDto> voice { get; set; }
        public List<AlbumCardData> card { get; set; }
    }

    public class CommonAlbumDto
    {
        public DressDto dress { get; set; }

        public class DressDto
        {
            public  List<BackgroundGroupDto.BackgroundDto> background { get; set; }
            public  List<BGMDto> bgm { get; set; }
            
            public  List<BackgroundGroupDto> GetBackgroundGroupListJoinedUserData(int setMBackGroundId_)
            {
            	// すべての homeFlag を false  
	            var backgroundsData = GetBackGroundDataJoinedUserData();
	            backgroundsData.ForEach(bg => bg.set_home = false);
	            
	            // 指定のIDのものを設置中にする 
	            var homeBg = backgroundsData.FirstOrDefault(b => b.m_background_id == setMBackGroundId_);
	            // If no row has the given id, every row stays unset.
	            if(homeBg != null){
	            	homeBg.set_home = true;
	            }
                
                //全ての背景グループ取得
                var backgroundDao = new MBackgroundGroupGetDao();
                var mBackgroundGroups = backgroundDao.Read<MBackgroundGroup>();

                var bgGroupList = new List<BackgroundGroupDto>();
                // 背景グループ作成
                foreach (var backgroundDtos in backgroundsData.GroupBy(bg => bg.m_background_group_id))
                {
                    // Groups are emitted in the order their id first appears among the background
                    // rows. A group id missing from the master group table drops the group and all
                    // of its rows. For example, row group ids 1,2,1 with master groups {1} give
                    // one group holding the two group-1 rows.
                    var mBackgroundGroup = mBackgroundGroups.FirstOrDefault(mbgg => mbgg.m_background_group_id == backgroundDtos.Key);
                    if (mBackgroundGroup != null)
                    {
                        // The group keeps its rows in master-table order, because GroupBy
                        // preserves the order of the source sequence.
                        var bgGroup = new BackgroundGroupDto(mBackgroundGroup);
                        foreach (var bg_ in backgroundDtos)
                        {
                            bgGroup.BackgroundList.Add(bg_);
                        }
                        bgGroupList.Add(bgGroup);
                    }
                }

                return bgGroupList;
            }

            /// <summary>
            /// Builds one BackgroundDto per master row, so the output is as long as the master
            /// table no matter what the user owns. User entries whose id is absent from the master
            /// data are ignored.
            /// </summary>
            List<BackgroundGroupDto.BackgroundDto> GetBackGroundDataJoinedUserData()
            {

                var dao = new MBackgroundGetDao();
                
                var mBackgrounds = dao.Read<MBackground>();
                
                var retList = new List<BackgroundGroupDto.BackgroundDto>();
                foreach (var mBackground in mBackgrounds)
                {
                    var background = new BackgroundGroupDto.BackgroundDto(mBackground);
                    // The null and empty checks keep Any from throwing when the user has no
                    // background data. If the user list repeats an id, First takes the earliest
                    // entry.
                    if (this.background != null && this.background.Count > 0 && this.background.Any(bg => bg.m_background_id == mBackground.m_background_id))
                    {
                        var tmpBackground = this.background.First(bg => bg.m_background_id == mBackground.m_background_id);
                        background.read_flag = tmpBackground.read_flag;
                        // Rows with no user match keep whatever read_flag and isAcquired the
                        // constructor gave them.
                        background.isAcquired = true;
                    }
                    
                    retList.Add(background);
                }
                
                return retList;
            }

            /// <summary>
            /// Uses the same join as backgrounds, but set_home is only written for acquired rows,
            /// so a setMBGMId the user does not own marks nothing. For example, with setMBGMId 3
            /// and a user who owns {1,3}, row 3 gets true, row 1 gets false and row 2 keeps its
            /// constructor value.
            /// </summary>
            public  List<BGMDto> GetBGMDataJoinedUserData(int setMBGMId)
            {
                var dao = new MBgmGetDao();
                var mBgms = dao.Read<MBgm>();

                var retList = new List<BGMDto>();
                foreach (var mBgm in mBgms)
                {
                    var bgm = new BGMDto(mBgm);
                    if (this.bgm != null && this.bgm.Count > 0 && this.bgm.Any(b => b.m_bgm_id == mBgm.m_bgm_id))
                    {
                        var tmpBgm = this.bgm.First(b => b.m_bgm_id == mBgm.m_bgm_id);
                        bgm.read_flag = tmpBgm.read_flag;
                        bgm.set_home = mBgm.m_bgm_id == setMBGMId;
                        bgm.isAcquired = true;
                    }
                    
                    retList.Add(bgm);
                }
                
                return retList;
            }
        }
    }
}
