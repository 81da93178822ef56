/*
 * Music player that keeps one track at a time: Play stops everything before starting a new ID, and
 * Fade adjusts the volume of the last started source.
 */
using System;
using DG.Tweening;
using UnityEngine;
using RALDATOR.ResourceLoader;

namespace RALDATOR.Sound
{
	/// <summary>
	/// 汎用のAudioプレイヤークラスを音楽用に操作しやすくしたクラス
	/// </summary>
	public class TypeBGMPlayer<ID> : TypeSoundPlayerWithLoader<ID>
	{
		private AudioSource _playingAudioSource;

		public TypeBGMPlayer(TypeAudioClipLoader<ID> loader, SoundChannel[] channels, bool downloadOnDemand) :
			base(loader, channels, downloadOnDemand) {}
		
		public override AudioSource Play(ID id, float fadeDuration = 0f, bool loop = true, float volume = 1f)
		{
			// An ID already held in a slot returns the current source without restarting, so
			// repeated Play calls with the same track keep it going.
			if (Array.IndexOf(_playingIDs, IdToString(id)) != -1) {
				return _playingAudioSource;
			}
			StopAll(fadeDuration);
			// With two channels, the new track lands on the other channel while the old one is
			// stopped over the same fade duration, giving a crossfade.
			_playingAudioSource = base.Play(id, fadeDuration, loop, volume);
			return _playingAudioSource;
		}

		public void Stop(float fadeDuration = 0f)
		{
			StopAll(fadeDuration);
		}

		public void Fade(float volume, float fadeDuration)
		{
			if (_playingAudioSource != null && _playingAudioSource.clip != null) {
				if (fadeDuration == 0f) {
					_playingAudioSource.volume = volume;
				} else {
					_playingAudioSource.DOFade(volume, fadeDuration);
				}
			}
		}
	}
}
