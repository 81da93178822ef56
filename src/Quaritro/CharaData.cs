namespace Quaritro
{
    /// <summary>
    /// Character profile fields stored as text as read, including height, weight and birthday, so
    /// no unit or date parsing happens here.
    /// </summary>
    public class CharaData
    {
        /// <summary>
        /// キャラクターID
        /// </summary>
        public int chara_id;

        /// <summary>
        /// キャラクター名
        /// </summary>
        public string chara_name;

        /// <summary>
        /// キャラクターグループ名
        /// </summary>
        public string chara_group;

        /// <summary>
        /// 種族
        /// </summary>
        public string race;

        /// <summary>
        /// 誕生日
        /// </summary>
        public string birthday;

        /// <summary>
        /// 血液型
        /// </summary>
        public string blood_type;

        /// <summary>
        /// 身長
        /// </summary>
        public string height;

        /// <summary>
        /// 体重
        /// </summary>
        public string weight;

        /// <summary>
        /// 職業
        /// </summary>
        public string job;

        /// <summary>
        /// 特技
        /// </summary>
        public string favorite;
    }
}
