namespace Quaritro.CharaDressUp.Background
{
    /// <summary>
    /// 背景グループマスタ
    /// </summary>
    public class MBackgroundGroup
    {
        /// <summary>背景グループID</summary>
        public int m_background_group_id { get; set; }

        /// <summary>イベント名</summary>
        public string name { get; set; }

        /// <summary>画像ファイル名</summary>
        public string background_file_name { get; set; }
    }
}
