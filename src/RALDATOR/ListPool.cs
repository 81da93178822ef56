using System.Collections.Generic;
using UnityEngine.Events;

namespace RALDATOR
{
	/// <summary>
	/// プールにも対応したList。
	/// ヒープアロケーションを抑制したいケースで使用します。
	/// </summary>
	public static class ListPool<T>
	{
		/// <summary>
		/// The second constructor argument clears each list, so callers must not keep using a list
		/// after releasing it.
		/// </summary>
		static readonly Pool<List<T>> s_ListPool = new Pool<List<T>>(null, l => l.Clear());

		/// <summary>
		/// 確保する。
		/// </summary>
		public static List<T> Get()
		{
			return s_ListPool.Get();
		}

		/// <summary>
		/// 開放する。
		/// </summary>
		public static void Release(List<T> toRelease)
		{
			s_ListPool.Release(toRelease);
		}
	}
}
