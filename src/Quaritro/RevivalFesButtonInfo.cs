/*
 * Plain holder of three flags and an id, which PlayerData passes on to
 * NaviMenuController.SetInfoRevivalButton.
 */
namespace Quaritro
{
    /// <summary>
    /// 復刻フェスコレクションボタンの表示情報
    /// </summary>
    public class RevivalFesButtonInfo
    {
        public bool is_active { get; set; }
        public bool is_playable { get; set; }
        public bool is_campaign_term { get; set; }
        public int m_revival_fes_id { get; set; }
    }
}
