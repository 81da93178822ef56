using System.Collections.Generic;
using UnityEngine.Events;

namespace RALDATOR
{
	/// <summary>
	/// 使い回すインスタンスのプール。取り出し時と返却時に任意の処理を挟めます。
	/// </summary>
	public class Pool<T> where T : new()
	{
		readonly Stack<T> _stack = new Stack<T>();
		readonly UnityAction<T> _actionOnGet;
		readonly UnityAction<T> _actionOnRelease;

		public Pool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
		{
			_actionOnGet = actionOnGet;
			_actionOnRelease = actionOnRelease;
		}

		public T Get()
		{
			// An empty stack gives a new instance; actionOnGet runs on new and reused ones alike.
			T element = _stack.Count == 0 ? new T() : _stack.Pop();
			if (_actionOnGet != null) _actionOnGet(element);
			return element;
		}

		public void Release(T element)
		{
			if (_actionOnRelease != null) _actionOnRelease(element);
			// Nothing checks for duplicates, so an instance released twice is handed out twice.
			_stack.Push(element);
		}
	}
}
