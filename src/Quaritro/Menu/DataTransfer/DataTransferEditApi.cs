/*
 * "transfer/edit" API whose constructor adds the given DataTransferPostParameter as its post
 * parameters.
 */
using RALDATOR.UpperView;

namespace Quaritro.Menu.DataTransfer
{
    public class DataTransferEditApi : AbstractApi
    {
        public DataTransferEditApi(DataTransferPostParameter parameter)
        {
            AddPostParameter(parameter);
        }

        public override string ApiName
        {
            get
            {
                return "transfer/edit";
            }
        }
    }
}
