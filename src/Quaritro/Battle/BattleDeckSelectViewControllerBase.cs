/*
 * Contract for deck selection views: a coroutine Init that takes the scene parameters, plus the
 * scene type, clear flags, a battle info change callback, and a write-only callback run when the
 * gauge animation ends.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Quaritro.Battle
{
    public abstract class BattleDeckSelectViewControllerBase : MonoBehaviour
    {
        public abstract IEnumerator Init(BattleDeckSelectSceneParam sceneParam);

        public abstract RALDATOR.UpperView.SceneType sceneType { get; }

        public abstract bool isClear { get; }

        public abstract bool isStageClear { get; }

        public abstract Action<BattleInfoDto, int> onBattleInfoChange { get; }

        /// <summary>
        /// アニメーション終了時の処理を渡す
        /// </summary>
        public abstract Action<bool> onGaugeAnimEnd { set; }
    }
}
