using System;
using System.Collections;
using System.Collections.Generic;

namespace RALDATOR.Utility
{
	/// <summary>
	/// AOT 環境でも安全に列挙するためのユーティリティ (ジェネリックな列挙子を使わずに foreach する)。
	/// </summary>
	public static class AotSafe
	{
		/// <summary>要素ごとに action を呼ぶ。enumerable が null なら何もしない。</summary>
		public static void ForEach<T>(IEnumerable<T> enumerable, Action<T> action)
		{
			if (enumerable == null || action == null)
			{
				return;
			}
			IEnumerator enumerator = ((IEnumerable)enumerable).GetEnumerator();
			while (enumerator.MoveNext())
			{
				action((T)enumerator.Current);
			}
		}
	}
}
