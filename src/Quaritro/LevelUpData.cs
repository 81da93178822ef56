/*
 * Plain data for a level-up display: the level cap, the experience gained, and status snapshots
 * before and after, from which IsLevelUp is derived.
 */
using UnityEngine;

namespace Quaritro
{
	public class LevelUpData
	{
		public int max_level = 0;
		public int exp_add = 0;
		public LevelUpStatusData before_status;
		public LevelUpStatusData after_status;
		
		public bool IsLevelUp
		{
			get
			{
				// A missing snapshot counts as no level-up rather than throwing.
				if (before_status == null ||
					 after_status == null)
				{
					return false;
				}
				return (after_status.level > before_status.level);
			}
		}
	}

	public class LevelUpStatusData
	{
		public int level;
		public int exp_point;
		public int exp_percent;

		public LevelUpStatusData() { }

		public LevelUpStatusData(int level_, int exp_point_, int exp_percent_) { 
			level = level_;
			exp_point = exp_point_;
			exp_percent = exp_percent_;
		}
	}

}
