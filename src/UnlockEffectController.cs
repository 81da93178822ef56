/*
 * Plays lock animations through Animator triggers. The animation end event calls the callback
 * stored by the latest PlayUnlock call.
 */
using System;
using UnityEngine;

public class UnlockEffectController : MonoBehaviour
{
    [SerializeField]
    Animator _animator;
    [SerializeField]
    AnimationEventCommon _animEvent;

    Action _onComplete;

    void Awake()
    {
        _animEvent.endCallback = () => {
            if (_onComplete != null)
            {
                _onComplete();
            }
        };
    }

    public void PlayUnlock(Action onComplete = null){
        // PlayNotice and PlayStay leave this callback as it is, so an end event during those
        // animations still calls it.
        _onComplete = onComplete;
        _animator.SetTrigger("UnlockTrigger");
    }

    public void PlayNotice()
    {
        _animator.SetTrigger("NoticeTrigger");
    }

    public void PlayStay(){
        _animator.SetTrigger("StayTrigger");
    }
}
