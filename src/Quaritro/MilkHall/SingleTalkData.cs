/*
 * Single-character talk data: a character id and its scenario file names.
 */
namespace Quaritro.MilkHall
{
    public class SingleTalkData
    {
       
        #region public field

        public int m_chara_id;

        /// <summary>
        /// シナリオ
        /// </summary>
        public string[] script_file_name_list;

        #endregion
    }
}
