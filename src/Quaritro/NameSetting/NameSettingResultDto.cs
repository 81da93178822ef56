using SolteDor;

namespace Quaritro.NameSetting
{
    /// <summary>
    /// 名前設定結果
    /// </summary>
    public class NameSettingResultDto : BaseDto
    {
        /// <summary>
        /// Result
        /// </summary>
        public bool result
        {
            get; set;
        }

        /// <summary>
        /// Background Init Download Flag.
        /// </summary>
        public bool background_init_download_flag
        {
            get; set;
        }
    }
}
