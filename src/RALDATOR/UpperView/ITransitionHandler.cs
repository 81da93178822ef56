using UnityEngine;
using System.Collections;

namespace RALDATOR.UpperView
{
    /// <summary>
    /// Each method returns IEnumerator so the caller can wait on it as a coroutine.
    /// </summary>
    public interface ITransitionHandler
    {
        /// <summary>
        /// シーンへの遷移イベントを受け取ります
        /// </summary>
        /// <returns>The handler.</returns>
        IEnumerator OnEnterScene();

        /// <summary>
        /// シーンの再出現イベントを受け取ります
        /// </summary>
        /// <returns>The handler.</returns>
        IEnumerator OnAppearScene();

        /// <summary>
        /// シーンの再退場イベントを受け取ります
        /// </summary>
        /// <returns>The handler.</returns>
        IEnumerator OnDisappearScene();

        /// <summary>
        /// シーンの退場イベントを受け取ります
        /// </summary>
        /// <returns>The handler.</returns>
        IEnumerator OnExitScene();
    }
}
