/*
 * Holds a single integer count, the column the limit-break-aware query names count.
 */
using UnityEngine;

namespace Quaritro.Card
{
	public class AllNodeCountConsideredLimitBreakDto
	{
		public int count { get; set; }
	}
}
