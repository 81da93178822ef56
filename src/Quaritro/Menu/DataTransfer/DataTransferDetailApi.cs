/*
 * Names the "transfer/detail" API and declares the response DTOs it fills for
 * DataTransferController.
 */
namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferDetailApi : AbstractApi
    {
        public override string ApiName
        {
            get
            {
                return "transfer/detail";
            }
        }
    }

    public class DataTransferDto : BaseDto
    {
        public TransferDetailDto transfer_detail { get; set; }
    }
    public class TransferDetailDto
    {
        public string private_code { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Integer flag; DataTransferController sets it to 1 once a password is saved.
        /// </summary>
        public int is_set_password { get; set; }
    }
}
