/*
 * Reads every m_area_stage row whose del_flag is not 1. It takes no parameters.
 */
namespace Quaritro.Model {
    public class MAreaStageDataGetDao : MasterDBSqliteDao {
        protected override string Query {
            get {
                return "SELECT * FROM `m_area_stage` WHERE `del_flag` != 1;";
            }
        }
    }
}
