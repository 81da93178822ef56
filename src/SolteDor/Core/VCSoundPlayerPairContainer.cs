/*
 * Holds the players for one sound type: two when VCAppConfig.USE_CROSS_FADE is set, otherwise one
 * under the current main key. main names the player that takes the next sound. A cross-fade BGM
 * request stops the current main with a fade, switches main to the other player and starts the new
 * clip there, so the fade-out and fade-in run at the same time. The other calls go to both players
 * in cross-fade mode or to main alone.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolteDor { 
namespace Core { 

	public class VCSoundPlayerPairContainer
    {
        public enum PAIR {
            FIRST,
            SECOND
        }
		
		/// <summary>
		/// Starts as FIRST and changes only through ChangeMain, which does nothing unless
		/// cross-fade is on.
		/// </summary>
		private PAIR main;
		private Dictionary<PAIR, VCSoundPlayer> container;

        public VCSoundPlayerPairContainer()
        {
			main = PAIR.FIRST;
            container = new Dictionary<PAIR, VCSoundPlayer>();
        }

		public void Initialize(Transform parent, VCSoundUtility.SoundType type)
		{
            if (VCAppConfig.USE_CROSS_FADE)
            {
                foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR)))
                {
                    CreateVCSoundPlayer(pair, type, parent);
                }
            }
            else
            {
                CreateVCSoundPlayer(main, type, parent);
            }
		}

        /// <summary>
        /// Each player gets its own GameObject named type plus pair, e.g. BGMFIRST, parented under
        /// the manager and given the stored volume and mute for its type.
        /// </summary>
        private void CreateVCSoundPlayer(PAIR pair, VCSoundUtility.SoundType type, Transform parent)
        {
            container[pair] = new GameObject(type.ToString() + pair.ToString()).AddComponent<VCSoundPlayer>();
            container[pair].transform.parent = parent;
            container[pair].Initialize(true);
            container[pair].SetVolume(VCSoundUtility.GetVolume(type));
            container[pair].SetMute(VCSoundUtility.GetMute(type));
        }

        /// <summary>
        /// Loops over both pairs, skipping any pair that was not created because cross-fade is
        /// disabled.
        /// </summary>
        public bool IsPlaying()
        {
            if(!NullCheck())
            {
                return false;
            }

            foreach(PAIR pair in System.Enum.GetValues(typeof(PAIR)))
            {
                if(container.ContainsKey(pair) && container[pair].IsPlaying())
                {
                    return true;
                }
            }
            return false;
        }

		public void Play(VCSoundManager.AudioClipInfo audioClipInfo)
        {
            // Cross-fade needs the global flag, a BGM type and the request's isCrossFade; the old
            // main stops with the request's fadeTime while the new main fades in over the same
            // time.
            if (VCAppConfig.USE_CROSS_FADE 
                && audioClipInfo.type == VCSoundUtility.SoundType.BGM 
                && audioClipInfo.option.isCrossFade)
            {
                container[main].ForceStop(audioClipInfo.option.fadeTime);
                ChangeMain();
                container[main].PlayAsync(audioClipInfo);
			}
			else {
                // A main player still inside Play or Stop is stopped at once with zero fade, so
                // the new sound doesn't race the running coroutine.
                if (container[main].IsFading)
                {
                    container[main].ForceStop(0);
                }

                container[main].PlayAsync(audioClipInfo);
			}
        }

		public void Stop(float fadeTime)
        {
            // Guards the indexing below, which would throw for a player key that was never
            // created.
            if (!NullCheck()) {
                return;
            }

			if (VCAppConfig.USE_CROSS_FADE) {
				foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR))) {
					container[pair].ForceStop(fadeTime);
				}
			}
			else {
				container[main].ForceStop(fadeTime);
			}
		}

        public void SetVolume(float volume)
        {
            if (!NullCheck()) {
                return;
            }

			if (VCAppConfig.USE_CROSS_FADE) {
				foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR))) {
					container[pair].SetVolume(volume);
				}
			}
			else {
				container[main].SetVolume(volume);
			}
        }

        public void SetMute(bool mute)
        {
            if (!NullCheck()) {
                return;
            }

            if (VCAppConfig.USE_CROSS_FADE) {
                foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR))) {
                    container[pair].SetMute(mute);
                }
            }
            else {
                container[main].SetMute(mute);
            }
        }

        /// <summary>
        /// Reports whether every player the current mode needs exists; Unity's == null also counts
        /// destroyed objects, so the manager rebuilds the containers after a player's GameObject is
        /// gone.
        /// </summary>
        public bool NullCheck()
        {  
			if (VCAppConfig.USE_CROSS_FADE) {
				foreach (PAIR pair in System.Enum.GetValues(typeof(PAIR))) {
					if (!container.ContainsKey(pair) || container[pair] == null) {
						return false;
					}
				}
			}
			else if (!container.ContainsKey(main) || container[main] == null) {
				return false;
			}

            return true;
        }

        /// <summary>
        /// Swaps FIRST and SECOND; the default branch only covers values outside the enum.
        /// </summary>
        public void ChangeMain()
        {
            if (!VCAppConfig.USE_CROSS_FADE)
            {
                return;
            }
            
			switch(main) {
				case PAIR.FIRST: {
					main = PAIR.SECOND;
					break;
				}

				case PAIR.SECOND: {
					main = PAIR.FIRST;
					break;
				}

                default: {
					main = PAIR.FIRST;
					break;                    
                }
            }
        }
    }
    }
}
