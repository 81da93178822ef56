/*
 * Gives components a run-once Init hook: Awake calls InitIfNeeded, and other code may call it
 * earlier; either way Init runs once per instance.
 */
using UnityEngine;

namespace RALDATOR
{
    /// <summary>
    /// 初期化タイミングを制御しやすいようにしたMonoBehaviour。
    /// </summary>
    public abstract class MonoBehaviourWithInit : MonoBehaviour
    {
        /// <summary>
        /// 初期化済みか。
        /// </summary>
        private bool _isInitialized;

        /// <summary>
        /// 初期化する。
        /// </summary>
        protected abstract void Init();
        /// <summary>
        /// 初期化が必要ならする。
        /// </summary>
		public void InitIfNeeded()
        {
            if (_isInitialized) return;

            // Set before Init runs, so a nested call from inside Init returns at once.
            _isInitialized = true;

            Init();
        }
        protected virtual void Awake()
        {
            InitIfNeeded();
        }
    }
}
