/*
 * Endpoint call for "agreement/agree" using only the inherited common parameters.
 */
namespace Quaritro
{
	public class AgreementAgreeApi : AbstractApi
	{
		public override string ApiName { get { return "agreement/agree"; } }
	}
}
