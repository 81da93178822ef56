/*
 * Carousel that calls an optional flick callback after each next or previous scroll returns;
 * SetOnFlick replaces any earlier callback.
 */
using System;
using RALDATOR.UI;

namespace Quaritro.Quest.StageSelect
{
	public class QuestStageCarousel : Carousel
	{
		private Action OnFlick;

		public void SetOnFlick(Action onFlick)
		{
			OnFlick = onFlick;
		}

		public override void ScrollNext(bool forceLoop, bool immediate = false)
		{
			base.ScrollNext(forceLoop, immediate);
			OnFlick?.Invoke();
		}

		public override void ScrollPrev(bool forceLoop, bool immediate = false)
		{
			base.ScrollPrev(forceLoop, immediate);
			OnFlick?.Invoke();
		}
	}
}
