/*
 * Wraps one AudioSource that plays a single clip at a time, with optional DOTween volume fades.
 * Init must run first, because Play and Stop use the source it creates and routes to the mixer
 * group. A non-null clip marks the channel as busy. Play stops any current clip at once before
 * starting the new one. Stop clears the clip when playback ends, either right away or when the
 * fade-out completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace RALDATOR.Sound
{
    public class SoundChannel : MonoBehaviour
    {
        private AudioSource _source;

        public AudioSource source => _source;

        public void Init(AudioMixerGroup mixerGroup)
        {
            // Reuses an AudioSource already on the object instead of adding a second one.
            _source = gameObject.GetOrAddComponent<AudioSource>();
            _source.outputAudioMixerGroup = mixerGroup;
            _source.playOnAwake = false;
        }

        /// <summary>
        /// The running fade, kept so Stop can kill it before a new fade or a hard stop.
        /// </summary>
        private Tweener _fadeTween;

        public void Play(AudioClip clip, float fadeDuration, bool loop, float volume)
        {
            if (_source.clip != null)
            {
                // Cuts off the current clip with no fade, which also kills any pending fade-out
                // before the clip is replaced.
                Stop(0f);
            }

            _source.clip = clip;
            _source.loop = loop;
            if (fadeDuration > 0)
            {
                // Starts silent and tweens up to the target volume over fadeDuration.
                _source.volume = 0f;
                _source.Play();
                _fadeTween = _source.DOFade(volume, fadeDuration);
            }
            else
            {
                _source.volume = volume;
                _source.Play();
            }
        }

        public void Stop(float fadeDuration)
        {
            // フェード中のTweenがあれば止める
            if (_fadeTween != null)
            {
                if (_fadeTween.IsPlaying())
                {
                    // Kill(false) doesn't jump to the end, so a killed fade-out's OnComplete never
                    // runs; the clip is then cleared by the code below.
                    _fadeTween.Kill(false);
                }

                _fadeTween = null;
            }

            if (_source.clip == null)
            {
                return;
            }

            if (fadeDuration > 0)
            {
                // The source keeps playing while the volume tweens to zero; the stop and clip
                // reset run only when the fade finishes.
                _fadeTween = _source.DOFade(0, fadeDuration)
                    .OnComplete(() =>
                    {
                        _source.Stop();
                        _source.clip = null;
                    });
            }
            else
            {
                _source.Stop();
                _source.clip = null;
            }
        }
    }
}
