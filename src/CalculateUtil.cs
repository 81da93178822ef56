/*
 * Provides a weighted random index pick and a nearest-value lookup over integers.
 */
using System;
using System.Linq;

public static class CalculateUtil
{
	/// <summary>
	/// 重みをつけたランダム.
	/// </summary>
	/// <param name="weights">重み.</param>
	/// <returns>インデックス.</returns>
	public static int GetRandomIndexWeight(params int[] weights)
	{
		int maxWeight = weights.Sum();

		// The int overload of Range excludes its upper bound, so random lies in 1..sum; with
		// weights {2,0,3}, a roll of 3 passes index 0 (w=2), skips index 1 and lands on index 2
		// (w=5).
		int random = UnityEngine.Random.Range(1, maxWeight + 1);

		int idx = -1;
		int w = 0;
		for (int i = 0; i < weights.Length; ++i)
		{
			int t = weights[i];
			if (t <= 0) // 0以下の重みは無視する
				continue;

			w += t;
			if (random <= w)
			{
				idx = i;
				break;
			}
		}

		// When no weight is positive, no index matches and -1 is returned.
		return idx;
	}

    public static int GetNearest(this System.Collections.Generic.IEnumerable<int> self, int target)
    {
	   	var min = self.Min(c => Math.Abs(c - target));
	   	// Ties go to the first in enumeration order: {4,6} with target 5 returns 4.
	   	var nearest = self.First(c => Math.Abs(c - target) == min);
	   	return nearest;
    }
}
