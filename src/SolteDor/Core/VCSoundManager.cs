/*
 * Keeps one player container per sound type and a name-keyed cache of clip info, and plays sounds
 * through coroutines. A play request first passes PlayInitialize, which rebuilds the containers if
 * any is missing and drops a BGM request for the name already playing. AddAudioClipInfo then fills
 * or reuses the cache entry, loading from a file under the persistent data path or from Resources,
 * and the clip info goes to the container for that type. playName records the current name per
 * type, and Stop and UnloadSoundClips read it so the playing clip is kept when others are
 * unloaded.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolteDor;

/// <summary>
/// VC SE and BGM Manager.
/// </summary>
namespace SolteDor.Core
{
	public class VCSoundManager : MonoBehaviour
	{
		/// <summary>
		/// Cache entry for one clip, keyed by resourceName in AudioClipInfos. isResourcesClip,
		/// which the constructor leaves false, tells UnloadSoundClips whether the clip came from
		/// Resources.Load and so must be released with Resources.UnloadAsset.
		/// </summary>
		public class AudioClipInfo
		{
			public string resourceName;
			public AudioClip clip;
			public VCSoundUtility.SoundType type;
			public bool isResourcesClip;
			public VCSoundUtility.BGMOption option;

			public AudioClipInfo(string resourceName, VCSoundUtility.SoundType soundType, VCSoundUtility.BGMOption option, AudioClip audioClip = null)
			{
				this.resourceName = resourceName;
				this.type = soundType;
				this.clip = audioClip;
				this.option = option;
			}
		}

        /// <summary>
        /// One container per SoundType value, built by Initialize; the public methods here index
        /// it, so Initialize runs before them.
        /// </summary>
        private Dictionary<VCSoundUtility.SoundType, VCSoundPlayerPairContainer> soundPlayerContainer;
        
		/// <summary>
		/// Keyed by resource name or clip name alone, so two sounds with the same name but
		/// different types share one slot; AddAudioClipInfo replaces the entry when the stored type
		/// differs.
		/// </summary>
		private Dictionary<string, AudioClipInfo> AudioClipInfos = new Dictionary<string, AudioClipInfo>();

        /// <summary>
        /// Name last requested per type, set to empty on stop or on a full unload; used to skip a
        /// repeated BGM request and to keep the current clip loaded.
        /// </summary>
        private Dictionary<VCSoundUtility.SoundType, string> playName;

		/// <summary>
		/// Marks the object to survive scene loads and creates a fresh container for every
		/// SoundType, with its player objects parented under this transform. Calling it again
		/// replaces both dictionaries, which also clears playName.
		/// </summary>
		public void Initialize()
		{
			DontDestroyOnLoad(gameObject); 
			playName = new Dictionary<VCSoundUtility.SoundType, string>();

			soundPlayerContainer = new Dictionary<VCSoundUtility.SoundType, VCSoundPlayerPairContainer>();
			foreach (VCSoundUtility.SoundType type in System.Enum.GetValues(typeof(VCSoundUtility.SoundType)))
			{
                soundPlayerContainer[type] = new VCSoundPlayerPairContainer();
                soundPlayerContainer[type].Initialize(transform, type);
            }
		}
        
        /// <summary>
        /// Returns at once; loading and playback happen in the Play coroutine over later frames.
        /// </summary>
        public void SetSound(string fileName, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            StartCoroutine(Play(fileName, type, option));
        }
   
        public void SetSound(AudioClip audioClip, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
        {
            StartCoroutine(Play(audioClip, type, option));
        }

        /// <summary>
        /// Returns false only for a BGM request whose name equals the last BGM name while that
        /// container is playing; SE requests always pass. For example, two calls for BGM title in a
        /// row: the second finds playName[BGM] equal to title and IsPlaying true, so the track
        /// isn't restarted. A missing or incomplete container triggers a full Initialize first, and
        /// the name is recorded before any loading starts.
        /// </summary>
        private bool PlayInitialize(string fileName, VCSoundUtility.SoundType type)
        {
            if (!soundPlayerContainer.ContainsKey(type) || soundPlayerContainer[type] == null || !soundPlayerContainer[type].NullCheck())
            {
                Initialize();
            }

            if (type == VCSoundUtility.SoundType.BGM)
            {
                if (playName.ContainsKey(type) && playName[type] == fileName && soundPlayerContainer[type].IsPlaying())
                {
                    return false;
                }
            }

            playName[type] = fileName;

            return true;
        }

		private IEnumerator Play(string fileName, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
		{
            if (!PlayInitialize(fileName, type)) {
                yield break;
            }

			// The cache entry exists after this even if loading failed, and it is passed on to the
			// container as it is.
			yield return StartCoroutine(AddAudioClipInfo(fileName, type, option));

			soundPlayerContainer[type].Play(AudioClipInfos[fileName]);
		}

		private IEnumerator Play(AudioClip audioClip, VCSoundUtility.SoundType type, VCSoundUtility.BGMOption option)
		{
            // The clip's own name serves as the cache key and as the name stored in playName.
            if (!PlayInitialize(audioClip.name, type)) {
                yield break;
            }

			yield return StartCoroutine(AddAudioClipInfo(audioClip.name, type, option, audioClip));

			soundPlayerContainer[type].Play(AudioClipInfos[audioClip.name]);
		}

		/// <summary>
		/// Reuses a cached entry only when its type matches and its clip is present with positive
		/// length, updating just the option; otherwise it overwrites the entry with a new one. With
		/// no clip given it loads by name; with a clip given it waits out Unity's Loading state,
		/// and if the clip then failed or is unloaded it logs and stops, leaving the new entry in
		/// place.
		/// </summary>
		public IEnumerator AddAudioClipInfo(string resourceName, VCSoundUtility.SoundType soundType, VCSoundUtility.BGMOption option, AudioClip audioClip = null)
		{
			if (AudioClipInfos.ContainsKey(resourceName) && AudioClipInfos[resourceName].type == soundType && AudioClipInfos[resourceName].clip != null && AudioClipInfos[resourceName].clip.length > 0) {
                AudioClipInfos[resourceName].option = option;
                Debug.Log("【SOLTEDOR】[VCSound] clip in Cache!!! :" + resourceName);
            }
            else 
            {
                AudioClipInfos[resourceName] = new AudioClipInfo(
                    resourceName: resourceName,
                    soundType: soundType,
                    option: option,
                    audioClip: audioClip
                );

                if (audioClip == null) {
                    yield return StartCoroutine(LoadAudioClip(AudioClipInfos[resourceName], soundType));
                }
                else 
                {
                    // Polls once per frame until the clip's audio data has finished loading.
                    while (audioClip.loadState == AudioDataLoadState.Loading)
                    {
                        yield return null;
                    }

                    if (audioClip.loadState == AudioDataLoadState.Failed || audioClip.loadState == AudioDataLoadState.Unloaded) {
                        Debug.LogError("【SOLTEDOR】[VCSound]AudioClip LoadState is " + audioClip.loadState);
                        yield break;
                    }

                    AudioClipInfos[resourceName].isResourcesClip = false;
                }
            }
        }

        private IEnumerator LoadAudioClip(AudioClipInfo clipInfo, VCSoundUtility.SoundType type)
        {
            // Gives persistent data path/Audio/type/name, e.g. .../Audio/BGM/title.mp3 for
            // resource name title.mp3 and type BGM.
            string path = string.Format("{0}/{1}/{2}/{3}", VCPlugin.GetPersistentDataPath(), "Audio", type.ToString(), clipInfo.resourceName);
            if (System.IO.File.Exists(path))
            {
                Debug.Log("【SOLTEDOR】[VCSound] loading :" + path);
                // Reads the local file through WWW with a file: URL and decodes it as MPEG in
                // streaming mode.
                using (WWW www = new WWW("file:" + path))
                {
                    yield return www;
                    clipInfo.clip = www.GetAudioClip(false, true, AudioType.MPEG);
                    clipInfo.clip.name = clipInfo.resourceName;
                    clipInfo.isResourcesClip = false;
                }
            }
            else
            {
                try {
                    string audioPath = "Audio/" + type.ToString() + "/";

                    Debug.Log("【SOLTEDOR】[VCSound] loading : " + audioPath + clipInfo.resourceName);
                    // Resources paths carry no extension, so the text before the first .mp3 is
                    // used: title.mp3 becomes Audio/BGM/title. If nothing is found the clip is
                    // null and setting its name throws, which the catch turns into a logged error
                    // and a null clip.
                    clipInfo.clip = (AudioClip)Resources.Load(audioPath + clipInfo.resourceName.Split(new string[] { ".mp3" }, System.StringSplitOptions.None)[0], typeof(AudioClip));
                    clipInfo.isResourcesClip = true;
                    clipInfo.clip.name = clipInfo.resourceName;    
                }
                catch {
                    Debug.LogError("【SOLTEDOR】[VCSound] file is NotFound : " + clipInfo.resourceName);
                    clipInfo.clip = null;
                }
            }
        }


        /// <summary>
        /// Releases every cached clip when the manager is destroyed, clearing playName first so the
        /// current clips go too.
        /// </summary>
        void OnDestroy()
		{
			UnloadSoundClips(true);
		}

        /// <summary>
        /// Clearing playName lets the next request for the same BGM play again instead of being
        /// skipped by PlayInitialize.
        /// </summary>
        public void Stop(VCSoundUtility.SoundType type, float fadeTime)
		{
			if (soundPlayerContainer.ContainsKey(type) && soundPlayerContainer[type] != null)
            {
				soundPlayerContainer[type].Stop(fadeTime);

				playName[type] = string.Empty;
			}
		}

		public void SetVolume(VCSoundUtility.SoundType type, float volume)
		{
			if (soundPlayerContainer.ContainsKey(type) && soundPlayerContainer[type] != null)
			{
				soundPlayerContainer[type].SetVolume(volume);
			}
		}

        public void SetMute(VCSoundUtility.SoundType type, bool mute)
        {
			if (soundPlayerContainer.ContainsKey(type) && soundPlayerContainer[type] != null)
			{
				soundPlayerContainer[type].SetMute(mute);
			}
		}

        /// <summary>
        /// Drops the clip reference of every cached entry except the one whose name is current for
        /// its type; with isAll true the current names are cleared first, so all entries are
        /// released. Only clips from Resources are unloaded explicitly, and UnloadUnusedAssets then
        /// frees assets nothing refers to. Entries stay in the dictionary, and since their clip is
        /// null AddAudioClipInfo loads them again on the next request.
        /// </summary>
        public void UnloadSoundClips(bool isAll=false)
		{
            if (isAll)
            {
                foreach(VCSoundUtility.SoundType type in System.Enum.GetValues(typeof(VCSoundUtility.SoundType)))
                {
                    if (playName.ContainsKey(type))
                    {
                        playName[type] = string.Empty;
                    }
                }
            }

            foreach (var clipInfo in AudioClipInfos)
            {
                // Looks up playName by the clip's type; a type with no entry yet counts as
                // nothing playing.
                if (clipInfo.Value != null && (!playName.ContainsKey(clipInfo.Value.type) || clipInfo.Value.resourceName != playName[clipInfo.Value.type]))
                {
                    if ((null != clipInfo.Value.clip ) )
                    {
                        if ( clipInfo.Value.isResourcesClip )
                        {
                            Resources.UnloadAsset(clipInfo.Value.clip);
                        }
                        Debug.Log("【SOLTEDOR】[VCSound] UnloadSoundClips " + clipInfo.Value.resourceName);
                    }
                    clipInfo.Value.clip = null;                   
                }
            }
            Resources.UnloadUnusedAssets();
		}
	}
}
