/*
 * Wraps one AudioSource and runs playback, stop and fades as coroutines started by name, so
 * ForceStop can cancel them all by those same names. IsFading is set while Play runs and while a
 * stop of a playing source runs, and the pair container reads it to cut off a running play before
 * starting another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolteDor.Core {
	
	public class VCSoundPlayer : MonoBehaviour
	{
		public bool IsFading;

		private AudioSource source;

		VCSoundManager.AudioClipInfo playingAudioClipInfo;

		/// <summary>
		/// These must match the coroutine method names, since StartCoroutine and StopCoroutine with
		/// a string find the method by name.
		/// </summary>
		private const string COROUTINE_NAME_PLAY = "Play";
		private const string COROUTINE_NAME_STOP = "Stop";
		private const string COROUTINE_NAME_FADE_OUT = "FadeOut";
		private const string COROUTINE_NAME_FADE_IN = "FadeIn";

		/// <summary>
		/// Adds an AudioSource only when the object has none; the isMainPlayer argument isn't read.
		/// </summary>
		public void Initialize(bool isMainPlayer)
		{
			if (!GetComponent<AudioSource>()) {
                source = this.gameObject.AddComponent<AudioSource>();
				source.loop = true;
            }

			IsFading = false;
        }

        public void PlayAsync(VCSoundManager.AudioClipInfo audioClipInfo)
        {
            StartCoroutine(COROUTINE_NAME_PLAY, audioClipInfo);
        }

        /// <summary>
        /// For BGM, a playing track is faded out when fadeTime is positive and then stopped; the
        /// new clip starts and fades in from zero to the stored volume for its type, or gets that
        /// volume at once when fadeTime is zero. Other types play as one-shots at the current
        /// volume without interrupting what is playing. A null BGM clip leaves the source stopped.
        /// </summary>
        private IEnumerator Play(VCSoundManager.AudioClipInfo audioClipInfo)
		{
			IsFading = true;

            if (source == null) {
                Initialize(false);
            }

			switch(audioClipInfo.type) {
				case VCSoundUtility.SoundType.BGM: {
					if (source.isPlaying) {
						if (audioClipInfo.option.fadeTime > 0f) {
							yield return StartCoroutine(COROUTINE_NAME_FADE_OUT, audioClipInfo.option.fadeTime);
						}

                        source.Stop();
                        source.volume = 0f;
                    }

                    // Set before FadeIn runs, since FadeIn reads its type to find the target
                    // volume.
                    playingAudioClipInfo = audioClipInfo;
                    
                    source.clip = audioClipInfo.clip;
                    source.loop = audioClipInfo.option.isLoop;

                    if (source.clip != null)
                    {
                        source.Play();

						if (audioClipInfo.option.fadeTime > 0f) {
							yield return StartCoroutine(COROUTINE_NAME_FADE_IN, audioClipInfo.option.fadeTime);
						} else {
							source.volume = VCSoundUtility.GetVolume(audioClipInfo.type);
						}
					}

					break;
				}

				default: {
					source.PlayOneShot(audioClipInfo.clip, source.volume);
					break;
				}
			}

			IsFading = false;
		}

		public void StopAsync(float fadeTime) {
			StartCoroutine(COROUTINE_NAME_STOP, fadeTime);
		}

		/// <summary>
		/// Does nothing when the source isn't playing; otherwise it fades out if asked, stops,
		/// leaves the volume at zero and clears the playing info.
		/// </summary>
		private IEnumerator Stop(float fadeTime)
		{			
			if (source.isPlaying)
			{
				IsFading = true;

                if (fadeTime > 0f) {
					yield return StartCoroutine(COROUTINE_NAME_FADE_OUT, fadeTime);
				}

                if (source != null) {
                    source.Stop();
                    source.volume = 0f;
                }

				playingAudioClipInfo = null;
				IsFading = false;
			}
		}

		public void SetVolume(float volume)
		{
			if (source != null) {
				source.volume = volume;
			}
		}


		private IEnumerator FadeOut(float fadeTime)
		{
			float currentVolume = source.volume;
			// t rises by deltaTime/fadeTime each frame, so a 0.5 s fade from volume 0.8 lowers it
			// by about 1.6 × deltaTime per frame and ends after about 0.5 s; the line after the
			// loop pins the volume at exactly zero.
			float speed = 1.0f / fadeTime;

            for (float t = 0f; t < 1.0f; t += Time.deltaTime * speed) {
				source.volume = Mathf.Lerp(currentVolume, 0f, t);
				yield return null;
            }

            source.volume = 0f;
		}

		/// <summary>
		/// Fades from 0 to the stored volume for the playing type, or to 1 when there is no playing
		/// info, with the same per-frame step as FadeOut.
		/// </summary>
		private IEnumerator FadeIn(float fadeTime)
		{
			float currentVolume = 0f;
			float lastVolume = 1f;

			if (playingAudioClipInfo != null) {
				lastVolume = VCSoundUtility.GetVolume(playingAudioClipInfo.type);
			}
				
			float speed = 1.0f / fadeTime;

            for (float t = 0f; t < 1.0f; t += Time.deltaTime * speed) {
				source.volume = Mathf.Lerp(currentVolume, lastVolume, t);
				yield return null;
            }

            source.volume = lastVolume;
		}

        /// <summary>
        /// Cancels any running play, stop or fade by name and starts a fresh stop, so a fade left
        /// midway doesn't keep changing the volume.
        /// </summary>
        public void ForceStop(float fadeTime)
        {
            StopCoroutine(COROUTINE_NAME_FADE_IN);
            StopCoroutine(COROUTINE_NAME_FADE_OUT);
            StopCoroutine(COROUTINE_NAME_PLAY);
            StopCoroutine(COROUTINE_NAME_STOP);
            
			StartCoroutine(COROUTINE_NAME_STOP, fadeTime);
		}

        public void SetMute(bool mute)
        {
            if (source != null) {
                source.mute = mute;
            }
        }

        public bool IsPlaying()
        {
            if (source != null) {
                return source.isPlaying;
            }
            return false;
        }
	}
}
