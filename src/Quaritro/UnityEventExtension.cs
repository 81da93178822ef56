/*
 * Replaces an event's runtime listeners with one handler, so re-registering never stacks.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Quaritro
{
	public static class UnityEventExtension
	{
		public static void AddSingleListener( this UnityEvent ev, UnityAction handler )
		{
			ev.RemoveAllListeners();
			ev.AddListener( handler );
		}
	}
}
