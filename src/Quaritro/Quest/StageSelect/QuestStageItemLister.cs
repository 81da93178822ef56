/*
 * Carousel lister pairing stage cells with places; OnCreateCell adds no extra setup.
 */
using System.Runtime.CompilerServices;
using RALDATOR.UI;

namespace Quaritro.Quest.StageSelect
{
	public class QuestStageItemLister : CarouselItemLister<QuestStageController, IPlace>
	{
		protected override void OnCreateCell(QuestStageController cell)
		{
		}
	}
}
