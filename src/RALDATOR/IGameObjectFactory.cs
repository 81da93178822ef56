using UnityEngine;

namespace RALDATOR
{
    /// <summary>
    /// ゲームオブジェクトの生成
    /// </summary>
    public interface IGameObjectFactory
    {
        /// <summary>
        /// ゲームオブジェクトを生成
        /// </summary>
        GameObject CreateGameObject();
    }
}
