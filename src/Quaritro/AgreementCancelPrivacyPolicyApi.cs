namespace Quaritro
{
	/// <summary>
	/// Sends only the common parameters to agreement/cancel_privacy_policy (withdraws the privacy
	/// policy agreement).
	/// </summary>
	public class AgreementCancelPrivacyPolicyApi : AbstractApi
	{
		public override string ApiName { get { return "agreement/cancel_privacy_policy"; } }
	}
}
