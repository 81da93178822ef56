/*
 * Holds one integer count, named like the count column of the node-count query.
 */
using UnityEngine;

namespace Quaritro.Card
{
	public class AllNodeCountDto
	{
		public int count;
	}
}
