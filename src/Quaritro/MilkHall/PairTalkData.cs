namespace Quaritro.MilkHall
{
    /// <summary>
    /// Describes a talk between two characters at one talk position, looked up by that position's
    /// id.
    /// </summary>
    public class PairTalkData
    {
        #region public field
        /// <summary>
        /// 獲得できる箱庭のスクリプトID(0はなし)
        /// </summary>
        public int m_hakoniwa_script_id;

        /// <summary>
        /// キャラクター1
        /// </summary>
        public int m_chara_id_1;

        /// <summary>
        /// キャラクター2
        /// </summary>
        public int m_chara_id_2;

        /// <summary>
        /// シナリオ
        /// </summary>
        public string script_file_name;
        #endregion
    }
}
