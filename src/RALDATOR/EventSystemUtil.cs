/*
 * Static helpers around Unity's EventSystem: forwarding a call to handler components on every
 * ancestor of a transform, scaling the drag threshold to the screen's short side, and a counted
 * lock that disables the scene's EventSystem. The lock count is shared static state, so each
 * LockEventSystem call needs a matching UnlockEventSystem before input comes back. Every lock
 * change looks the EventSystem up again with FindObjectOfType.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RALDATOR
{
    public static class EventSystemUtil
    {
        /// <summary>
        /// 親に継承したGameObject上にあるコンポーネントのイベントを呼び出す
        /// ※継承順番は保障しない
        /// </summary>
        public static void CallParentEventSystem<T>(Transform target, System.Action<T> action)
            where T : IEventSystemHandler
        {
            // The walk starts at the parent, so components on the target itself are never called,
            // and it climbs to the root, calling each matching component at every level.
            Transform parent = target.parent;

            while (parent != null)
            {
                var callList = parent.GetComponents<Component>();

                foreach (var component in callList)
                {
                    if (component is T)
                    {
                        action((T)(object)component);
                    }
                }

                parent = parent.parent;
            }
        }

        /// <summary>
        /// EventSystemのドラッグしきい値を画像解像度に合わせて調整する
        /// 内部でFindObjectOfType<T>()を呼んでいるので頻繁に呼ばない
        /// </summary>
        public static void AdjustDragThreshold(float threshold)
        {
            var eventSystem = Object.FindObjectOfType<EventSystem>();

            if (eventSystem != null)
            {
                int shortLength = Mathf.Min(Screen.width, Screen.height);
                // threshold is a fraction of half the short side: at 1920x1080 with 0.02,
                // 0.02*1080*0.5 = 10.8, which rounds to 11 pixels.
                eventSystem.pixelDragThreshold = Mathf.RoundToInt(threshold * shortLength * 0.5f);
            }
        }

        private static int lockUIEventCount = 0;

        /// <summary>
        /// UIのオペレーションをLockし、誤操作を防ぐ
        /// </summary>
        public static void LockEventSystem()
        {
            ++lockUIEventCount;

            SetEventSystemEnabled(false);
        }

        /// <summary>
        /// UIのオペレーションLockを解除する
        /// </summary>
        public static void UnlockEventSystem()
        {
            // Clamping at zero keeps extra unlocks from driving the count negative; input comes
            // back only when the last lock is released.
            lockUIEventCount = Mathf.Max(0, lockUIEventCount - 1);

            SetEventSystemEnabled(lockUIEventCount == 0);
        }

        private static void SetEventSystemEnabled(bool enabled)
        {
            EventSystem eventSystem = Object.FindObjectOfType<EventSystem>();

            if (eventSystem != null)
            {
                eventSystem.enabled = enabled;
            }
            else
            {
                Debug.LogWarning("EventSystem not found.");
            }
        }
    }
}
