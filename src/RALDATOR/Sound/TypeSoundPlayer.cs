/*
 * Spreads plays over a fixed array of SoundChannel objects in round-robin order, and offers stops
 * by source, by clip, or for all channels. The array must hold at least one channel.
 */
using UnityEngine;

namespace RALDATOR.Sound
{
	/// <summary>
	/// Audioを再生するクラスです。
	/// 各再生に応じて、再生用のクラスに処理を振り分けます。
	/// </summary>
	public class TypeSoundPlayer
	{
		protected SoundChannel[] _channels;
		protected int _nextChannelIndex;
		
		public TypeSoundPlayer(SoundChannel[] channels)
		{
			_channels = channels;
			_nextChannelIndex = 0;
		}
		
		/// <summary>
		/// 直接AudioClipから再生
		/// </summary>
		/// <param name="clip">再生するAudioClip</param>
		/// <param name="fadeDuration">再生開始のフェードイン時間(秒)</param>
		/// <param name="loop">ループするか</param>
		/// <param name="volume">0.0～1.0</param>
		public virtual AudioSource Play(AudioClip clip, float fadeDuration = 0f, bool loop = false, float volume = 1f)
		{
			// There is no check for a busy channel: with three channels, the fourth play is handed
			// to the first channel whatever it is doing.
			var playChannel = _channels[_nextChannelIndex];
			playChannel.Play(clip, fadeDuration, loop, volume);
			// The index is advanced through MathEx.UnsignedMod over the channel count, so the next
			// play takes the following channel.
			_nextChannelIndex = MathEx.UnsignedMod(_nextChannelIndex + 1, _channels.Length);
			return playChannel.source;
		}
		
		/// <summary>
		/// AudioSourceを指定した再生の停止
		/// </summary>
		/// <param name="fadeDuration">停止時のフェードアウト期間(秒)</param>
		public virtual void Stop(AudioSource source, float fadeDuration = 0f)
		{
			foreach (var channel in _channels) {
				// Matches by reference, so only the channel owning that exact AudioSource is
				// stopped.
				if (channel.source == source) {
					channel.Stop(fadeDuration);
				}
			}
		}
		
		/// <summary>
		/// AudioClipを指定した再生の停止
		/// </summary>
		/// <param name="fadeDuration">停止時のフェードアウト期間(秒)</param>
		public virtual void Stop(AudioClip clip, float fadeDuration = 0f)
		{
			foreach (var channel in _channels) {
				// Stops every channel whose source holds the clip, so a clip running on several
				// channels stops on all of them.
				if (channel.source.clip == clip) {
					channel.Stop(fadeDuration);
				}
			}
		}
		
		/// <summary>
		/// 指定したプレイヤーの全ての再生の停止
		/// </summary>
		/// <param name="fadeDuration">停止時のフェードアウト期間(秒)</param>
		public virtual void StopAll(float fadeDuration = 0f)
		{
			foreach (var channel in _channels) {
				channel.Stop(fadeDuration);
			}
		}
	}
}
