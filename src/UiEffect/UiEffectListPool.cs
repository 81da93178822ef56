/*
 * Keeps one static pool of List<T> for each element type; callers Get a list and Release it back
 * when done.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UiEffect
{
    public static class UiEffectListPool<T>
    {
        /// <summary>
        /// The pool is given an action that clears a list, so pooled lists are emptied by the pool
        /// rather than by callers.
        /// </summary>
        private static readonly RALDATOR.Pool<List<T>> s_ListPool = new RALDATOR.Pool<List<T>>(null, l => { l.Clear(); });

        public static List<T> Get()
        {
            return s_ListPool.Get();
        }

        public static void Release(List<T> toRelease)
        {
            s_ListPool.Release(toRelease);
        }
    }
}
