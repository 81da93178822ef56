/*
 * Binds the "boot/start" endpoint name to BootStartApi and defines BootStartDto, whose
 * agreement_info carries the current terms' id and description; VCWakeUp.CheckUser reads these
 * values to fill its own AgreementInfo.
 */
using Quaritro;
namespace SolteDor
{
    /// <summary>
    /// 約款チェック処理API
    /// </summary>
    public class BootStartApi : AbstractApi
    {
        public override string ApiName
        {
            get { return "boot/start"; }
        }
    }

    /// <summary>
    /// 約款チェック処理API DTO
    /// </summary>
    public class BootStartDto : BaseDto
    {
        public BootStartDto() : base()
        {

        }

        /// <summary>
        /// When this is null, CheckUser leaves needAgree false and reports that no agreement is
        /// required.
        /// </summary>
        public AgreementInfo agreement_info { get; private set; }

        /// <summary>
        /// 約款の情報
        /// </summary>
        public class AgreementInfo
        {
            public int m_agreement_id { get; private set; }
            public string description { get; private set; }
        }
    }
}
