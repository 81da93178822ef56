/*
 * Request body for battle/finish, holding the battle id and the score.
 */
namespace Quaritro.Battle
{
    public class BattleFinishPostParameter
    {
        public int m_battle_id { get; set; }
        public int score { get; set; }
    }
}
