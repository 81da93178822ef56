/*
 * Lazily resolved singleton whose Instance getter tries three sources in order. It first returns
 * the cached _instance, then reuses an object of type T already in the scene. Only as a last
 * resort does it build one through the factory type U, initialise it with InitIfNeeded and keep it
 * across scene loads.
 */
using UnityEngine;

namespace RALDATOR
{
    /**
     * CreateGameObject()メソッドを実装したクラスを生成する
     * InitのタイミングはMonoBehaviorWithInit.InitIfNeeded()を参照
     */
    public abstract class SingletonMonoBehaviourWithCreator<T, U> : SingletonMonoBehaviour<T>
        where T : MonoBehaviourWithInit
        where U : IGameObjectFactory, new()
    {
        protected SingletonMonoBehaviourWithCreator() { }

        public new static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    // An object found in the scene is cached as it is; InitIfNeeded runs here only
                    // for objects this class creates.
                    _instance = FindObjectOfType<T>();

                    if (_instance == null)
                    {
                        _instance = CreateObject();

                        // CreateObject returns null when the factory's object lacks T; nothing is
                        // then cached, and the next access tries again.
                        if (_instance != null)
                        {
                            _instance.InitIfNeeded();
                        }
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Reading Instance just for its side effect lets callers force the lookup or creation up
        /// front.
        /// </summary>
        public static T CreateIfNeeded()
        {
            return Instance;
        }

        private static T CreateObject()
        {
            U factory = new U();
            GameObject gameObject = factory.CreateGameObject();

            // Componentを探す。
            T myComponent = gameObject.GetComponent<T>();    // 自分自信を探す
            if (myComponent == null)
            {
                Debug.LogError(string.Format("Component \"{0}\" not found", typeof(T).Name));
                // Destroying the factory's object here ensures that a failed lookup leaves nothing
                // behind.
                Destroy(gameObject);
                return null;
            }

            gameObject.name = typeof(T).Name + "(Singleton)";

            // DontDestroyOnLoadに設定
            DontDestroyOnLoad(gameObject);
            return myComponent;
        }
    }
}
