/*
 * Extension that returns the existing component of type T on a GameObject and attaches a new one
 * only when none is found, so callers get a component either way.
 */
using UnityEngine;

namespace RALDATOR
{
    public static class GameObjectExtensiton
    {
        /// <summary>
        /// 指定したコンポーネントがついていなければ付ける
        /// GameObject.GetComponent<T>の運用しやすいラッパーExtension関数
        /// EditorからComponentに値を入力したい場合はGetComponentで毎回探すのは非効率的なので使用する
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();

            if (component == null)
            {
                // 新しくコンポーネントをアタッチ
                component = gameObject.AddComponent<T>();
            }

            return component;
        }
    }
}
