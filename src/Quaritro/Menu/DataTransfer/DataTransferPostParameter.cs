/*
 * Post body for transfer requests: account ID, password and optional device push token.
 */
namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferPostParameter
    {
        public string private_code { get; set; }
        public string password { get; set; }
        public string push_token { get; set; }
    }
}
