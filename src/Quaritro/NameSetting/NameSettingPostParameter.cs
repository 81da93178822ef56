namespace Quaritro.NameSetting
{
    /// <summary>
    /// 名前設定API用パラメータ
    /// </summary>
    public class NameSettingPostParameter
    {
        /// <summary>
        /// 名前
        /// </summary>
        public string first_name
        {
            get; set;
        }

        /// <summary>
        /// 苗字
        /// </summary>
        public string last_name
        {
            get; set;
        }

        /// <summary>
        /// ニックネーム
        /// </summary>
        public string nickname
        {
            get; set;
        }

    }
}
