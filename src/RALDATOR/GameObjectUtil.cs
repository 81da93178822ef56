/*
 * Loads a prefab from Resources and instantiates it, optionally under a parent. A typed variant
 * returns a component from the new instance. Both log failures with Debug.LogError and return
 * null, and null-checked destroy helpers sit alongside them.
 */
using UnityEngine;

namespace RALDATOR
{
    public static class GameObjectUtil
    {
        /// <summary>
        /// Resourcesフォルダから指定Pathのオブジェクトを生成し、T型のComponentで返す
        /// </summary>
        public static T InstantiateFromResources<T>(string path, Transform parent = null) where T : Component
        {
            // Load failures are already logged by the untyped overload, so only null is passed on
            // here.
            GameObject gameObject = InstantiateFromResources(path, parent);

            if (gameObject == null)
            {
                return null;
            }

            // コンポーネントを取得して返す
            T component = gameObject.GetComponent<T>();

            if (component == null)
            {
                Debug.LogError(string.Format("Component \"{0}\" not found", typeof(T).Name));
                // The fresh instance is destroyed so that a failed component lookup leaves no
                // stray object in the scene.
                Object.Destroy(gameObject);
                return null;
            }

            return component;
        }

        /// <summary>
        /// Resourcesフォルダから指定Pathのオブジェクトを生成し、returnする
        /// </summary>
        public static GameObject InstantiateFromResources(string path, Transform parent = null)
        {
            // GameObjectをResourceから生成する
            var handle = (GameObject)Resources.Load(path);

            if (handle == null)
            {
                Debug.LogError(string.Format("Resource not found. Path: {0}", path));
                return null;
            }

            // GameObjectを実体化させる
            GameObject gameObject = Object.Instantiate<GameObject>(handle);

            if (parent != null)
            {
                // With worldPositionStays false, the prefab keeps its local position, rotation and
                // scale relative to the new parent instead of its world placement.
                gameObject.transform.SetParent(parent, false);
            }

            return gameObject;
        }

        /// <summary>
        /// 安全にオブジェクトを削除する。レイヤーの変更なども必要な場合は自前で用意する。
        /// </summary>
        public static void SafeDestroyObject(GameObject target)
        {
            // Unity's overloaded null check also skips objects that are already destroyed; Destroy
            // itself takes effect at the end of the frame.
            if (target != null)
            {
                Object.Destroy(target);
            }
        }

        /// <summary>
        /// 安全にオブジェクトを削除する。レイヤーの変更なども必要な場合は自前で用意する。
        /// </summary>
        public static void SafeDestroyObject(MonoBehaviour target)
        {
            if (target != null)
            {
                // Removes the whole GameObject the behaviour sits on, not just the component.
                Object.Destroy(target.gameObject);
            }
        }
    }
}
