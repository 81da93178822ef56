/*
 * Sends a guide step and its number as post parameters to the guide/step API.
 */
namespace Quaritro.Tutorial
{
	public class GuideStepApi : AbstractApi
	{
		public override string ApiName
		{
			get
			{
				return "guide/step";
			}
		}

		public GuideStepApi(int step, int number)
		{
			base.PostParameter.Add("step", step);
			base.PostParameter.Add("number", number);
		}
	}
}
