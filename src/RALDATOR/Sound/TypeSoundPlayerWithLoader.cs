/*
 * Adds ID-based playback on top of round-robin channels. Play reserves a channel slot and records
 * the ID's string form at once, then loads the clip asynchronously and starts it only if that slot
 * still holds the same ID. Stop by ID and StopAll clear the recorded IDs, so clips that finish
 * loading after a stop are dropped.
 */
using UnityEngine;
using RALDATOR.ResourceLoader;

namespace RALDATOR.Sound
{
	/// <summary>
	/// ローダーを扱う、かつ、独自に取り扱うAssetBundle関連のなど、
	/// 扱いの独自性がありそうな類いのデータにローダー関連の扱いを指定したプレイヤークラス
	/// </summary>
	public class TypeSoundPlayerWithLoader<ID> : TypeSoundPlayer
	{
		protected TypeAudioClipLoader<ID> _loader;
		protected string[] _playingIDs;
		private bool _downloadOnDemand;
		
		public TypeSoundPlayerWithLoader(TypeAudioClipLoader<ID> loader, SoundChannel[] channels, bool downloadOnDemand) :
			base(channels)
		{
			_loader = loader;
			_downloadOnDemand = downloadOnDemand;
			// One ID slot per channel, at the same index as _channels; null means the slot has no
			// pending or playing ID.
			_playingIDs = new string[channels.Length];
			for (int i = 0; i < _playingIDs.Length; i++) {
				_playingIDs[i] = null;
			}
		}
		
		/// <summary>
		/// ローダー経由で取得したAudioClipを再生
		/// </summary>
		/// <param name="id">ローダーに渡すID</param>
		/// <param name="fadeDuration">再生開始のフェードイン時間(秒)</param>
		/// <param name="loop">ループするか</param>
		/// <param name="volume">0.0～1.0</param>
		public virtual AudioSource Play(ID id, float fadeDuration, bool loop, float volume)
		{
			string playID = IdToString(id);
			if (string.IsNullOrEmpty(playID)) {
				return null;
			}
			// The slot index and channel are fixed before the index advances, so the callback
			// plays on the channel reserved here. Example with two channels: Play(A) takes slot 0,
			// Play(B) slot 1, Play(C) slot 0 again; if A loads after that, slot 0 holds C and A is
			// dropped.
			int playIndex = _nextChannelIndex;
			var playChannel = _channels[_nextChannelIndex];
			_playingIDs[_nextChannelIndex] = playID;
			_nextChannelIndex = MathEx.UnsignedMod(_nextChannelIndex + 1, _channels.Length);
			
			if (_downloadOnDemand) { 
				// ダウンロード型のリソースに関する関数
				_loader.LoadAsyncOrDownload(id, (AudioClip clip) => {
					if (clip != null && _playingIDs[playIndex] == playID) {
						playChannel.Play(clip, fadeDuration, loop, volume);
					}
				});
			} else { 
				// 一般的な非同期読み込み
				_loader.LoadAsync(id, (AudioClip clip) => {
					if (clip != null && _playingIDs[playIndex] == playID) {
						playChannel.Play(clip, fadeDuration, loop, volume);
					}
				});
			}
			// Returned before the clip is loaded, so the source may still hold its previous clip
			// at this point.
			return playChannel.source;
		}
		
		/// <summary>
		/// IDを指定した再生の停止
		/// </summary>
		/// <param name="fadeDuration">停止時のフェードアウト期間(秒)</param>
		public virtual void Stop(ID id, float fadeDuration = 0f)
		{
			string playID = IdToString(id);

			if (string.IsNullOrEmpty(playID)) {
				return;
			}

			for (int i = 0; i < _playingIDs.Length; i++) {
				// Every slot holding the ID is stopped and cleared, which also cancels a load
				// still pending for it.
				if (_playingIDs[i] == playID) {
					_channels[i].Stop(fadeDuration);
					_playingIDs[i] = null;
				}
			}
		}
		
		/// <summary>
		/// 指定したプレイヤーの全ての再生の停止
		/// </summary>
		/// <param name="fadeDuration">停止時のフェードアウト期間(秒)</param>
		public override void StopAll(float fadeDuration = 0f)
		{
			base.StopAll(fadeDuration);
			for (int i = 0; i < _playingIDs.Length; i++) {
				_playingIDs[i] = null;
			}
		}
		
		protected string IdToString(ID id)
		{
			// A null id, or one whose ToString is empty, logs an error and yields null, which Play
			// and Stop treat as a no-op.
			string playID = id == null ? null : id.ToString();
			if (string.IsNullOrEmpty(playID)) {
				Debug.LogError("Invalid id : " + id);
				return null;
			}
			return playID;
		}
	}
}
