/*
 * Floored modulo for float and int, whose result takes the sign of the divisor.
 */
using UnityEngine;

namespace RALDATOR
{
	public static class MathEx
	{
		/// <summary>
		/// aをbで割ったあまりを返す（符号はbに依存）
		/// C#の % 演算子は符号にaを採用しており unsigned な剰余はない。
		/// 円グラフの角度表現はbに依存した方が何かと好都合なので実装する。
		/// </summary>
		public static float UnsignedMod(this float a, float b)
		{
			if (b == 0.0f)
			{
				return 0.0f;
			}

			// For a = -30 and b = 360: floor(-30/360) = -1, so -30 + 360 = 330.
			return a - Mathf.Floor(a / b) * b;
		}

		public static int UnsignedMod(this int a, int b)
		{
			if (b == 0)
			{
				return 0;
			}

			return a - (int)Mathf.Floor((float)a / (float)b) * b;
		}
	}
}
