/*
 * Request for the information/read endpoint, sending the category as a post parameter.
 */
namespace Quaritro.Home
{
    public class InformationReadApi : AbstractApi
    {
        public class Parameter
        {
            public string category = string.Empty;
        }

        public InformationReadApi(Parameter parameter)
        {
            AddPostParameter(parameter);
        }

        public override string ApiName
        {
            get { return "information/read"; }
        }
    }
}
