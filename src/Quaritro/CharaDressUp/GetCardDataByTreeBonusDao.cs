/*
 * Reads cards linked to a tree bonus, excluding deleted rows in both tables. The two placeholders
 * bind give_type and then give_id.
 */
namespace Quaritro.CharaDressUp {
  public class GetCardDataByTreeBonusDao : MasterDBSqliteDao {
    protected override string Query {
      get {
        return @"
SELECT *
FROM m_card AS mc
  JOIN m_card_tree_bonus_each_card AS mctbec
    ON mctbec.give_type = ? AND mc.m_card_id = mctbec.m_card_id AND mc.del_flag != 1 AND mctbec.del_flag != 1
WHERE mctbec.give_id = ?;";
      }
    }
  }
}
