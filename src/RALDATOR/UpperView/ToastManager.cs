/*
 * Static entry point for toasts. On the first use of a ToastType, it loads that type's container
 * prefab from Resources under a root object that survives scene loads. It then registers a
 * callback that removes the container from the upper views once its last message is gone. Each
 * ShowMessage shows the container as a modeless view on the Toast layer if it is not already up,
 * then passes the info on.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RALDATOR.UpperView {
    public static class ToastManager {
        static Dictionary<ToastType, IToastContainer> messageContainers = new Dictionary<ToastType, IToastContainer>();

        static GameObject rootContainer;

        static void InitIfNeeded() {
            if (rootContainer != null) return;

            rootContainer = new GameObject();
            rootContainer.name = "ToastContainer";
            GameObject.DontDestroyOnLoad(rootContainer);
        }

        public static void ShowMessage(ToastInfo info, ToastType type) {
            InitIfNeeded();
            // Only the first message of a type creates its container; later messages reuse the
            // dictionary entry.
            if(!messageContainers.ContainsKey(type)) {
                var container = CreateContainerObject(type);
                container.gameObject.transform.SetParent(rootContainer.transform, false);

                messageContainers[type] = container;

                // 表示しているメッセージがなくなったら、ビューも非表示にする
                container.onCompleteAllMessage = () => {
                    if (UpperViewManager.ExistsInUpper(container.gameObject)) {
		                UpperViewManager.Hide(container.gameObject);
	                }
                };
            }

            var target = messageContainers[type];
            if (!UpperViewManager.ExistsInUpper(target.gameObject)) {
		        UpperViewManager.Show(target.gameObject, UpperViewMode.Modeless, UpperViewLayer.Toast);
	        }

            target.ShowMessage(info);
        }

        public static void ClearMessage(ToastType type) {
            // A type that was never shown has no container, so there is nothing to clear.
            if (!messageContainers.ContainsKey(type)) return;

            var target = messageContainers[type];
            target.HideAllMessage();
        }

        /// <summary>
        /// Containers that are still up are removed through UpperViewManager and the rest are
        /// destroyed directly. Clearing the dictionary and the root makes the next ShowMessage
        /// rebuild everything.
        /// </summary>
        public static void DestroyAll() {
            foreach (var pair in messageContainers) {
                var elm = pair.Value;
                if (UpperViewManager.ExistsInUpper(elm.gameObject)) {
                    UpperViewManager.HideAndDestroy(elm.gameObject, null, false);
                } else {
                    GameObjectUtil.SafeDestroyObject(elm.gameObject);
                }
            }

            messageContainers.Clear();
            GameObjectUtil.SafeDestroyObject(rootContainer);
            rootContainer = null;
        }

        static IToastContainer CreateContainerObject(ToastType type) {
            InitIfNeeded();
            var path = default(string);
            switch (type) {
                case ToastType.Center: path = "Prefabs/CenterToastView"; break;
                case ToastType.Header: path = "Prefabs/HeaderToastView"; break;
            }

            if (path == null) return null;

            var instance = GameObjectUtil.InstantiateFromResources(path, null);
            return instance.GetComponent<IToastContainer>();
        }
    }
}
