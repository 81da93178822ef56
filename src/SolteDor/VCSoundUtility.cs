/*
 * Each call goes to its matching event handler when one is attached and returns, otherwise to a
 * single VCSoundManager created on first need. Play, SetVolume and SetMute create the manager;
 * Stop and UnloadSoundClips do nothing when none exists yet. Volume and mute are also kept in
 * PlayerPrefs under SOUND_VOLUME_ and SOUND_MUTE_ plus the type name, and the getters read them
 * back.
 */
using System;
using UnityEngine;
using SolteDor.Core;

namespace SolteDor
{
    public class VCSoundUtility
    {
        /// <summary>
        /// Options for one play request; a default-constructed value has both flags false and
        /// fadeTime 0, and defaultInit gives the 0.2 s fade instead.
        /// </summary>
        public struct BGMOption{
            public bool isCrossFade;
            public bool isLoop;
            public float fadeTime;

            public void defaultInit() {
                isCrossFade = false;
                isLoop = false;
                fadeTime = 0.2f;
            }
        }

         /// <summary>
        /// BGM or SE
        /// </summary>
        public enum SoundType
        {
            SE,
            BGM,
		}

		/// <summary>
		/// Set by StartUp; stays null until the first Play, SetVolume or SetMute made without a
		/// handler.
		/// </summary>
		private static VCSoundManager manager;

        public static event Action<string, SoundType> OnPlay;

        public static event Action<AudioClip, SoundType> OnPlayAudioClip;

        public static event Action<SoundType> OnStop;

        public static event Action<SoundType, float> OnSetVolume;

        public static event Func<SoundType, float> OnGetVolume;

        public static event Action<SoundType, bool> OnSetMute;

        public static event Func<SoundType, bool> OnGetMute;

        public static event Action<bool> OnUnloadSoundClips;

        /// <summary>
        /// Creates the manager GameObject, named after the type's full name, and initializes it
        /// once.
        /// </summary>
        static void StartUp()
        {
            if (manager == null)
            {
                manager = new GameObject(typeof(VCSoundManager).ToString()).AddComponent<VCSoundManager>();
                manager.Initialize();
            }
        }

		public static void Play(string fileName, SoundType type)
        {
            var option = new BGMOption();
            option.defaultInit();
            Play(fileName, type, option);
        }

        public static void Play(string fileName, SoundType type, BGMOption option)
        {
            // An attached handler replaces built-in playback entirely; the option isn't passed to
            // it.
            if(OnPlay != null)
            {
                OnPlay(fileName, type);
                return;
            }

            StartUp();
            manager.SetSound(fileName, type, option);
        }

        public static void Play(AudioClip audioClip, SoundType type)
        {
            var option = new BGMOption();
            option.defaultInit();
            Play(audioClip, type, option);
        }

        public static void Play(AudioClip audioClip, SoundType type, BGMOption option)
        {
            if(OnPlayAudioClip != null)
            {
                OnPlayAudioClip(audioClip, type);
                return;
            }

            StartUp();
            manager.SetSound(audioClip, type, option);
        }

	public static void Stop(SoundType type, float fadeTime = 0.2f)
		{
            if(OnStop != null)
            {
                OnStop(type);
                return;
            }

            // Without a manager nothing has played yet, so the stop is skipped.
            if (manager != null)
            { 
				manager.Stop(type, fadeTime);
			}
		}

		public static void SetVolume(SoundType type, float volume)
		{
            if(OnSetVolume != null)
            {
                OnSetVolume(type, volume);
                return;
            }

            StartUp();
			manager.SetVolume(type, volume);
			// Saved after being applied; players created later read it back through GetVolume.
			PlayerPrefs.SetFloat("SOUND_VOLUME_" + type.ToString(), volume);
		}

		public static float GetVolume(SoundType type)
		{
            if(OnGetVolume != null)
            {
                return OnGetVolume(type);
            }

			// Defaults to full volume 1 when nothing was saved.
			return PlayerPrefs.GetFloat("SOUND_VOLUME_" + type.ToString(), 1f);
		}

		public static void SetMute(SoundType type, bool mute)
		{
            if(OnSetMute != null)
            {
                OnSetMute(type, mute);
                return;
            }

            StartUp();
			manager.SetMute(type, mute);
			// Saved as the bool's text, True or False, which GetMute parses back.
			PlayerPrefs.SetString("SOUND_MUTE_" + type.ToString(), mute.ToString());
		}

		public static bool GetMute(SoundType type)
		{
            if(OnGetMute != null)
            {
                return OnGetMute(type);
            }

			if (PlayerPrefs.HasKey("SOUND_MUTE_" + type.ToString())) {
				bool result = false;

				try {
					// Convert.ToBoolean accepts true or false in any letter case; other text
					// throws, and the result stays false.
					result = Convert.ToBoolean(PlayerPrefs.GetString("SOUND_MUTE_" + type.ToString(), false.ToString()));
				}
				catch {
					Debug.LogError("【SOLTEDOR】[VCSound]GetMute() System.Convert.ToBoolean( prefsData ) Error!!");
				}

				return result;
			}
			else {
				return false;
			}
		}


		public static void UnloadSoundClips(bool isAll = false)
		{
            if(OnUnloadSoundClips != null)
            {
                OnUnloadSoundClips(isAll);
                return;
            }
            
            if (manager != null)
            {
				manager.UnloadSoundClips(isAll);
			}
		}
	}
}
