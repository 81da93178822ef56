/*
 * Separates maps inside the milk hall (0) from those outside it (1).
 */
using UnityEngine;


namespace Quaritro.MilkHall
{
	public enum MapType
	{
		/// <summary>ミルクホール内</summary>
		InnerMilkHall, // 0
		/// <summary>ミルクホール外</summary>
		OuterMilkHall // 1
	}
}
