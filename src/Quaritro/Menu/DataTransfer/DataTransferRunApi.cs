/*
 * Transfer request to the transfer/run endpoint; the constructor registers the given parameter
 * object as its post data.
 */
namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferRunApi : AbstractApi
    {
        public DataTransferRunApi(DataTransferPostParameter parameter){
            AddPostParameter(parameter);
        }

        override public string ApiName
        {
            get { return "transfer/run"; }
        }


    }
}
