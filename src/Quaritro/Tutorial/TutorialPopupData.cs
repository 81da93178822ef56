/*
 * Holds the image file name for one tutorial page.
 */
namespace Quaritro.Tutorial
{
	public class TutorialPopupData
	{
		public string ImageFileName;

		public TutorialPopupData (string imageFileName)
		{
			ImageFileName = imageFileName;
		}
	}
}
