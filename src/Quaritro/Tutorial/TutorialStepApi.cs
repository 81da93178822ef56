/*
 * Sends the tutorial step number as a post parameter to the tutorial/step API.
 */
namespace Quaritro.Tutorial
{
	public class TutorialStepApi : AbstractApi
	{
		public override string ApiName
		{
			get
			{
				return "tutorial/step";
			}
		}

		public TutorialStepApi(int step)
		{
			base.PostParameter.Add("step", step);
		}
	}
}
