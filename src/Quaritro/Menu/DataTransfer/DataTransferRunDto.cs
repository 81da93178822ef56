/*
 * Response of the transfer/run call: transfer_result carries the account's uid, private code and
 * install token.
 */
namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferRunDto : BaseDto
    {
        public TransferRunDto transfer_result { get; set; }
    }

    public class TransferRunDto
    {
        public string uid { get; set; }
        public string private_code { get; set; }
        public string install_token { get; set; }
    }
}
