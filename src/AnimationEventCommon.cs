/*
 * Receives animation events and turns them into sound playback or caller-supplied callbacks.
 * Anim_BGM, Anim_SE and Anim_Voice forward the given id to the BGM, SE or voice player.
 * Anim_Playing and Anim_End invoke whatever action was last assigned, and do nothing when none is
 * set.
 */
using System;
using UnityEngine;
using RALDATOR.Sound;

public class AnimationEventCommon : MonoBehaviour
{
    private Action _playingCallback;
    /// <summary>
    /// アニメーター再生途中のアニメーションイベントを受け取った際に呼ばれるコールバック
    /// </summary>
    public Action playingCallback
    {
        set
        {
            _playingCallback = value;
        }
    }

    private Action _endCallback;
    /// <summary>
    /// アニメーターが再生終了した際に呼ばれるコールバック
    /// </summary>
    public Action endCallback
    {
        set
        {
            _endCallback = value;
        }
    }

    private void Anim_BGM(string bgmId)
    {
        SoundManager.BGM.Play(bgmId, 0.0f, true);
    }

    private void Anim_SE(string soundId)
    {
        SoundManager.SE.Play(soundId, 0.0f, false);
    }

    private void Anim_Voice(string voiceId)
    {
        SoundManager.Voice.Play(voiceId, 0.0f, false);
    }

    private void Anim_Playing()
    {
        _playingCallback?.Invoke();
    }

    private void Anim_End()
    {
        _endCallback?.Invoke();
    }
}
