/*
 * Carries the event id that the tower event top scene reads when it is entered.
 */
using RALDATOR.UpperView;

namespace Quaritro.TowerEvent
{
	public class TowerEventTopSceneParameter
	{
		public int mFesId { get; set; }

		public TowerEventTopSceneParameter(int id)
		{
			mFesId = id;
		}
	}
}
