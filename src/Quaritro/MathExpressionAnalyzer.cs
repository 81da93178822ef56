using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Quaritro {
	/// <summary>
	/// 数値を含む計算式を計算して結果の数値(float)を返す
	/// </summary>
	public static class MathExpressionAnalyzer
	{
		#region static members

		/// <summary>数式に含まれる記号の定義</summary>
		private static readonly IList<string> MathOperator = new List<string>()
		{
			"+", "-", "*", "/", "^"
		};

		/// <summary>
		/// 式を演算して結果を取得
		/// </summary>
		/// <returns>演算結果</returns>
		/// <param name="expression">"3.5 5 *" のように空白で区切り、演算子を数値の後ろに置いた式</param>
		/// <param name="args">Dictionaryで渡す式によって置き換える文字列(定数を使いたいとき用)</param> 
		public static float Calculate(string expression, IDictionary<string, float> args = null)
		{
			// frontNum is returned as is, so an expression with no operator gives 0 even if it
			// holds numbers.
			float frontNum = 0;
			List<float> rearNumList = new List<float>();
			var values = expression.Split(' ');

			// masterDataの文字列を整形する
			for (int i = 0; i < values.Length; i++)
			{
				// 実数なら
				float real = -1;
				// Numbers are parsed with the invariant culture, so "3.5" always uses '.' as the
				// decimal separator.
				if (float.TryParse(values[i], NumberStyles.Float, CultureInfo.InvariantCulture, out real))
				{
					rearNumList.Add(real);
				}
				// 演算子なら
				else if (MathOperator.Contains(values[i]))
				{
					// 後ろのリストの一番後ろの数値を前に移してリストから削除する
					frontNum = rearNumList[rearNumList.Count - 1];
					rearNumList.RemoveAt(rearNumList.Count - 1);
					// 演算記号毎に演算する
					switch (values[i])
					{
						case "+":
							// The right operand is the stack top held in frontNum, the left one is
							// below it, so "10 4 -" gives 6.
							frontNum += rearNumList[rearNumList.Count - 1];
							break;
						case "-":
							frontNum = rearNumList[rearNumList.Count - 1] - frontNum;
							break;
						case "*":
							frontNum *= rearNumList[rearNumList.Count - 1];
							break;
						case "/":
							frontNum = rearNumList[rearNumList.Count - 1] / frontNum;
							break;
						case "^":
							// Example: "2 3 ^" leaves 8 on the stack and returns 8.
							frontNum = (float)Math.Pow(rearNumList[rearNumList.Count - 1], frontNum);
							break;
						default:
							break;
					}
					// 演算し終わった値を入れてるので後ろの値は削除し、演算し終わった値をリストに加える
					rearNumList.RemoveAt(rearNumList.Count - 1);
					rearNumList.Add(frontNum);
				}
				// 文字列が一致したら argsのvalueを代入
				else if (args != null && args.ContainsKey(values[i]))
				{
					// Unknown tokens that are neither numbers, operators nor args keys are skipped
					// silently.
					rearNumList.Add(args[values[i]]);
				}
			}

			return frontNum;
		}

		#endregion
	}
}
