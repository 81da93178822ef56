/*
 * Query for one story by m_story_id: it takes a single placeholder and skips rows whose del_flag
 * is 1.
 */
namespace Quaritro.Model
{
    public class MStoryDataGetDao : MasterDBSqliteDao
    {
        protected override string Query{
            get {
                return @"
                    SELECT * FROM `m_story`
                    WHERE `m_story_id` = ?
                    AND `del_flag` != 1;";
            }
        }

    }
}
