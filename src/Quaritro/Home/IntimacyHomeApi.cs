/*
 * Request for the chara/intimacy_home endpoint, posting the character id.
 */
namespace Quaritro.Home
{
    public class IntimacyHomeApi : AbstractApi
    {
        public class Parameter
        {
            public int m_chara_id = 0;
        }

        public IntimacyHomeApi(Parameter parameter)
        {
            AddPostParameter(parameter);
        }

        public override string ApiName
        {
            get { return "chara/intimacy_home"; }
        }
    }
}
