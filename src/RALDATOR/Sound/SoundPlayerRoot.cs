/*
 * Holds the AudioMixer and, for each SoundGroupType, the mixer group, the exposed volume parameter
 * name, and the current volume and mute. Init fills that table from SoundManager's saved settings,
 * and the public methods call InitIfNeeded first so the table exists before any lookup. Every
 * change goes through UpdateVolume, which turns the 0–1 volume into decibels and writes the
 * exposed parameter on the next frame. CreateChannels builds SoundChannel objects routed to a
 * group's mixer group.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;

namespace RALDATOR.Sound
{
	/// <summary>
	/// 音周りのAudioMixer周辺、AudioSource保持なのでGameObjectを持っていますが、
	/// 生成やアクセスを行いたいオブジェクトは保持を別に持っているため、
	/// 普段のアプリから使用することはありません。
	/// 実際に生成などを行っているのはSoundManagerから行っています。
	/// </summary>
	[RequireComponent(typeof(AudioListener))]
	public class SoundPlayerRoot : MonoBehaviourWithInit
	{
		[SerializeField] private AudioMixer _mixer;
		
		private AudioListener _audioListener;
		public AudioListener audioListener {
			get
			{
				if (_audioListener == null) {
					_audioListener = GetComponent<AudioListener>();
				}
				return _audioListener;
			}
		}
		
		private Dictionary<SoundGroupType, VolumeInfo> _volumeInfoMap = new Dictionary<SoundGroupType, VolumeInfo>();
		
		protected override void Init () 
		{
			foreach (SoundGroupType type in Enum.GetValues(typeof(SoundGroupType))) {
				VolumeInfo info = new VolumeInfo();
				AudioMixerGroup mixerGroup = null;
				AudioMixerGroup[] matchesGroup = _mixer.FindMatchingGroups("/" + type.ToString());
				if (matchesGroup != null) {
					// FindMatchingGroups takes a path and can return several groups, so the exact
					// name match picks the one named after the type. If none matches, an error is
					// logged and channels for that type get a null mixer group.
					mixerGroup = Array.Find(matchesGroup, (AudioMixerGroup g) => { return g.name == type.ToString(); });
					if (mixerGroup != null) {
						info.mixerGroup = mixerGroup;
					}
				}
				if (mixerGroup == null) {
					Debug.LogError(string.Format("SoundMixerに、{0}という名前のGroupを追加してください。", type));
				}
				// The mixer must expose a parameter named like Volume_BGM for each type, since
				// UpdateVolume writes to that name.
				info.volumeParamName = string.Format("Volume_{0}", type);
				info.volume = SoundManager.GetActualVolume(type);
				info.mute = SoundManager.GetMute(type);
				UpdateVolume(info);
				_volumeInfoMap.Add(type, info);
			}
		}
		
		public void SetVolume(SoundGroupType type, float value)
		{
			InitIfNeeded();
			VolumeInfo info = _volumeInfoMap[type];
			info.volume = value;
			UpdateVolume(info);
		}
		
		public void SetMute(SoundGroupType type, bool value)
		{
			InitIfNeeded();
			VolumeInfo info = _volumeInfoMap[type];
			info.mute = value;
			UpdateVolume(info);
		}
		
		private void UpdateVolume(VolumeInfo info)
		{
			float value = info.mute ? 0f : info.volume;
			float dB = -80f;
			if (value == 1f) {
				dB = 0f;
			} else if (value == 0f) {
				dB = -80f;
			} else {
				// About −6 dB per halving: 0.5 gives −6 dB, and the BGM default 0.14 gives about
				// −17 dB. Anything below 2^(−80/6) is clamped to −80.
				dB = -6f * Mathf.Log((1f / value), 2f);
				dB = Mathf.Clamp(dB, -80f, 0f);
			}
			// 次のフレームでミキサーに反映する
			Observable.NextFrame().Subscribe(_ => {
				// dB is captured when UpdateVolume runs, so several changes within one frame each
				// queue their own write.
				_mixer.SetFloat(info.volumeParamName, dB);
			});
		}
		
		public SoundChannel[] CreateChannels(SoundGroupType type, int channelNum)
		{
			InitIfNeeded();
			SoundChannel[] channels = new SoundChannel[channelNum];
			// Each call adds a new holder named after the type under the root, with children
			// Channel1, Channel2 and so on.
			GameObject channelsRoot = new GameObject();
			channelsRoot.name = type.ToString();
			channelsRoot.transform.SetParent(this.transform, false);
			AudioMixerGroup mixerGroup = _volumeInfoMap[type].mixerGroup;
			for (int i = 0; i < channelNum; i++) {
				GameObject channelRoot = new GameObject("Channel" + (i + 1));
				channelRoot.transform.SetParent(channelsRoot.transform);
				SoundChannel channel = channelRoot.AddComponent<SoundChannel>();
				channel.Init(mixerGroup);
				channels[i] = channel;
			}
			return channels;
		}
		
		private class VolumeInfo 
		{ 
			public AudioMixerGroup mixerGroup;
			public string volumeParamName;
			public float volume;
			public bool mute;
		}
	}
}
