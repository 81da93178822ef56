namespace Quaritro.MilkHall
{
    /// <summary>
    /// Describes a talk tied to one important character at a Specific spot.
    /// </summary>
    public class SpecificTalkData
    {
       
        #region public field

        /// <summary>
        /// 獲得できる箱庭のスクリプトID(0はなし)
        /// </summary>
        public int m_hakoniwa_script_id;
        /// <summary>
        /// 大事なキャラ
        /// </summary>
        public int m_chara_id;

        /// <summary>
        /// シナリオ
        /// </summary>
        public string script_file_name;
        #endregion
    }
}
