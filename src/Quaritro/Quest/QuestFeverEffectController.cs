/*
 * Plays the fever start animation by activating its root and setting a trigger, and hides it again
 * in Finish. Its Anim_ methods forward to the callbacks set through the write-only properties and
 * to the SE player, doing nothing when a callback is unset.
 */
using System;
using UnityEngine;
using RALDATOR.Sound;

namespace Quaritro.Quest
{
    public class QuestFeverEffectController : MonoBehaviour
    {
        [SerializeField]
        private GameObject _animRoot;
        [SerializeField]
        private Animator _animator;

        private Action _onComplete;
        private Action _onGaugeActive;
        
        public Action onComplete
        {
            set => _onComplete = value;
        }
        
        public Action onGaugeActive
        {
            set => _onGaugeActive = value;
        }
        
        public void Play()
        {
            _animRoot.SetActive(true);
            // Activating the root first ensures the animator is active when the trigger is set.
            _animator.SetTrigger("StartTrigger");

        }

        public void Finish()
        {
            _animRoot.SetActive(false);
        }

        #region Animation
        
        public void Anim_OnEnd()
        {
            _onComplete?.Invoke();
        }
        
        public void Anim_GaugeActive()
        {
            _onGaugeActive?.Invoke();
        }

        private void Anim_SE(string id)
        {
            // Plays the sound effect named by id, using fixed arguments.
            SoundManager.SE.Play(id, 0f , false, 1f);
        }

        #endregion
    }
}
