/*
 * Plays the special open effect for one reward type. Play stores an optional end callback and runs
 * Initialize as a nested coroutine. Initialize shows only the text object for that type and either
 * the up caption or the get caption. Play then sets the Animator's StartTrigger, and Anim_End
 * calls the stored callback when one is present.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.Sound;

namespace Quaritro.Card.Tree
{
    /// <summary>
    /// ノードオープン画面特殊演出コントローラ
    /// </summary>
    public class NodeOpenEffectSpecialController : MonoBehaviour
    {
        [SerializeField, Header("Texture")]
        private GameObject _upTextObject;
        [SerializeField]
        private GameObject _getTextObject;
        [SerializeField]
        private GameObject[] _giveTypeTextObjects;
        [SerializeField]
        private Animator _animator;


        private Dictionary<BonusType, GameObject> _dicGiveTypeObject;
        private Action _endCallback;

        private void Awake()
        {
            // The five reward types map to array positions 0 to 4, so the inspector array needs at
            // least five objects in that order.
            this._dicGiveTypeObject = new Dictionary<BonusType, GameObject>() {
                { BonusType.skill, this._giveTypeTextObjects[0] },
                { BonusType.story, this._giveTypeTextObjects[1] },
                { BonusType.costume, this._giveTypeTextObjects[2] },
                { BonusType.background, this._giveTypeTextObjects[3] },
                { BonusType.voice, this._giveTypeTextObjects[4] },
            };
        }

        IEnumerator Initialize(BonusType bonusType)
        {
            foreach (var keyVal in this._dicGiveTypeObject)
            {
                // Only the object for the given type stays active; a type that is not in the map
                // hides all five.
                keyVal.Value.SetActive(keyVal.Key == bonusType);
            }
            // A skill reward shows the up caption; every other type shows the get caption.
            this._upTextObject.SetActive((bonusType == BonusType.skill));
            this._getTextObject.SetActive(!(bonusType == BonusType.skill));
            // Yields one frame, so the trigger in Play fires one frame after the objects are
            // switched.
            yield return null;
        }

        /// <summary>
        /// ノードオープン特殊演出再生
        /// </summary>
        /// <param name="bonusType"></param>
        /// <param name="endCallback"></param>
        public IEnumerator Play(BonusType bonusType, Action endCallback = null)
        {
            // Replaces any earlier callback. NodeOpenEffectController passes none, so when started
            // from there Anim_End does nothing.
            this._endCallback = endCallback;

            yield return StartCoroutine(Initialize(bonusType));

            this._animator.SetTrigger("StartTrigger");
        }
        void Anim_End()
        {
            if (this._endCallback != null)
            {
                this._endCallback();
            }
        }
        void Anim_SE(string soundId)
        {
            SoundManager.SE.Play(string.Format("se_{0}", soundId));
        }

    }


}
