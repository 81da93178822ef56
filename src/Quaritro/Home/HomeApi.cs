/*
 * Names the home info endpoint for the shared AbstractApi request handling.
 */
namespace Quaritro.Home
{
    public class HomeApi : AbstractApi
	{
		public override string ApiName => "home/info";

		public override string DummyJsonFileName => base.DummyJsonFileName;
	}
}
