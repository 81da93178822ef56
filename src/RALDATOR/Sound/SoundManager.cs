/*
 * Routes all game audio through one SoundPlayerRoot object. That object is created before the
 * first scene loads when the active scene's name matches a SceneType value, and is otherwise
 * reached through PlayerRoot.Instance. Volume and mute for each SoundGroupType are saved to
 * PlayerPrefs as the raw 0–1 setting, while the root receives the setting multiplied by a
 * per-group ratio, so saved values and mixer levels differ for BGM and SE. The Temporary setters
 * change only the root and build on the saved values, so the next SetVolume or SetMute, or a
 * restart, undoes them. The BGM, SE, SystemSE and Voice players are built lazily on first access,
 * each taking its own channels from the root.
 */
using System;
using UnityEngine;
using RALDATOR.ResourceLoader;
using RALDATOR.UpperView;

namespace RALDATOR.Sound
{
	/// <summary>
	/// ゲーム内の音声関連を管理するクラスです。
	/// 実体がSoundPlayerRoot情報を保持しており、クラス間のGameObject依存関係を断ち切るため、
	/// 関連するオブジェクトの生成は当クラス経由で行わせます。
	/// </summary>
	public static class SoundManager
	{
		// ----------------------------------------------------------------
		// public
		// ----------------------------------------------------------------
		
		/// <summary>
		/// 音声関連オブジェクトの初期化を行います。
		/// </summary>
		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
		private static void OnBeforeSceneLoad()
		{
			string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
			// Enum.IsDefined compares the scene name against SceneType member names, so a scene
			// named after no member skips this early creation.
			if (Enum.IsDefined(typeof(SceneType), sceneName))
			{
				PlayerRoot.CreateIfNeeded();
			}
		}
		
		/// <summary>
		/// 指定した音関連タイプのデフォルト音量を設定します。(0.0~1.0)
		/// プレイヤーが最後に変更した値はキャッシュされるため、以降どのタイミングで呼んでもプレイヤーが変更した値は消えません。
		/// </summary>
		public static void SetVolume(SoundGroupType type, float value)
		{
			value = Mathf.Clamp(value, 0f, 1f);
			// The clamped setting is what gets saved, and the root gets it scaled by the group
			// ratio. Example: SetVolume(BGM, 0.5) saves 0.5 under the BGM key and sends 0.5 × 0.2
			// = 0.1 to the root.
			PlayerRoot.Instance.SetVolume(type, value * GetActualVolumeRatio(type));
			PlayerPrefs.SetFloat(GetVolumePreferenceKey(type), value);
		}
		
		/// <summary>
		/// 指定した音関連タイプの現在のデフォルト音量に乗算する形で、一時的に音量を調整します。
		/// SystemSEを音量0.5で再生したい場合は、事前に、この関数を使ってSystemSEを0.5で乗算する処理を挟んでください。
		/// </summary>
		public static void SetTemporaryVolume(SoundGroupType type, float value)
		{
			// Multiplies the saved value scaled by the group ratio and saves nothing, so the next
			// SetVolume or a restart restores the saved level.
			PlayerRoot.Instance.SetVolume(type, GetActualVolume(type) * value);
		}
		
		public static float GetVolume(SoundGroupType type)
		{
			// Falls back to GetDefaultVolume when nothing is saved yet, and clamps again so a
			// stored value outside 0–1 is never returned.
			float value = PlayerPrefs.GetFloat(GetVolumePreferenceKey(type), GetDefaultVolume(type));
			return Mathf.Clamp(value, 0f, 1f);
		}
		
		/// <summary>
		/// 指定した音関連タイプの補正済みのデフォルト音量を取得します。
		/// 補正済みの音量とは、グループ間の音量比率を補正した上の値です。
		/// (例: 同じ音量100(%)でも、SEとBGMではやや補正した値を取得します)
		/// SEなどをプログラム側で指定するボリュームで再生したい場合はこちらの値が使いやすい値となります。
		/// </summary>
		public static float GetActualVolume(SoundGroupType type)
		{
			// Example: with no saved SE setting this is 0.7 × 0.54 = 0.378. SoundPlayerRoot.Init
			// uses this value as each group's starting mixer volume.
			return GetVolume(type) * GetActualVolumeRatio(type);
		}
		
		public static void SetMute(SoundGroupType type, bool value)
		{
			PlayerRoot.Instance.SetMute(type, value);
			// PlayerPrefs has no bool type, so mute is stored as 1 or 0, and GetMute reads any
			// nonzero value as muted.
			int intValue = value ? 1 : 0;
			PlayerPrefs.SetInt(GetMutePreferenceKey(type), intValue);
		}
		
		/// <summary>
		/// 指定した音関連タイプのMute状態に対してOR演算する形で、一時的にMuteを切り替えます。
		/// VoiceをSE音量に連動してMuteしたい場合は、事前に、この関数を使ってVoiceをMuteする処理を挟んでください。
		/// </summary>
		public static void SetTemporaryMute(SoundGroupType type, bool value)
		{
			// ORs with the saved mute, so a temporary false cannot unmute a group the player
			// muted; passing false restores the saved state.
			PlayerRoot.Instance.SetMute(type, GetMute(type) || value);
		}
		
		public static bool GetMute(SoundGroupType type)
		{
			int defaultIntValue = GetDefaultMute(type) ? 1 : 0;
			int intValue = PlayerPrefs.GetInt(GetMutePreferenceKey(type), defaultIntValue);
			return intValue != 0;
		}
		
		public static void ResetVolume(SoundGroupType type)
		{
			// Goes through SetVolume, so the default is both written to PlayerPrefs and sent to
			// the root: Master resets to 1, every other group to 0.7.
			SetVolume(type, GetDefaultVolume(type));
		}

		public static void ResetMute(SoundGroupType type)
		{
			// Also persists the default, which is unmuted for every group.
			SetMute(type, GetDefaultMute(type));
		}
		
		/// <summary>
		/// バックグラウンドへの切り替え時など、音を切りたいがゲーム自体を停止させたくない状況で
		/// AudioListenerをEnabled=false にしてアプリ全体からの音の出力を切る処理が必要になったら使います。
		/// </summary>
		public static void SetAudioListenerEnabled(bool enabled)
		{
			// Disabling the listener silences all output without touching saved settings or mixer
			// values.
			PlayerRoot.Instance.audioListener.enabled = enabled;
		}
		
		// ----------------------------------------------------------------
		// プレイヤー
		// ----------------------------------------------------------------

		/// <summary>
		/// BGMプレイヤー
		/// </summary>
		public static TypeBGMPlayer<string> BGM {
			// Created on first access with two channels and on-demand loading. The loader's
			// pre-destroy hook stops any channel still holding a clip that is about to be freed.
			get { return _BGM ?? (_BGM = CreateBGMPlayer(AudioClipLoader.BGM, SoundGroupType.BGM, 2, true)); }
		}
		private static TypeBGMPlayer<string> _BGM;

		/// <summary>
		/// SEプレイヤー
		/// </summary>
		public static TypeSEPlayer<string> SE {
			// Twelve SE channels; once all twelve are used, further plays reuse channels in
			// round-robin order.
			get { return _SE ?? (_SE = CreateSEPlayer(AudioClipLoader.SE, SoundGroupType.SE, 12, true)); }
		}
		private static TypeSEPlayer<string> _SE;

		/// <summary>
		/// システムのSEプレイヤー
		/// </summary>
		public static TypeSEPlayer<SystemSEType> SystemSE {
			// Loads from Resources under Audio/SystemSE named by the enum value, passes 5 as
			// maxCacheCount and MPEG as the audio type, and mixes on the SE group with three
			// channels and no on-demand download.
			get { return _SystemSE ?? (_SystemSE = CreateResourcesSEPlayer<SystemSEType>(type =>
				string.Format("Audio/SystemSE/{0}", type), 5, AudioType.MPEG, SoundGroupType.SE, 3)); }
		}
		private static TypeSEPlayer<SystemSEType> _SystemSE;

		/// <summary>
		/// ボイスプレイヤー
		/// </summary>
		public static TypeSEPlayer<string> Voice {
			// Voice gets seven channels on its own Voice group.
			get { return _Voice ?? (_Voice = CreateSEPlayer(AudioClipLoader.Voice, SoundGroupType.Voice, 7, true)); }
		}
		private static TypeSEPlayer<string> _Voice;
		
		// ----------------------------------------------------------------
		// private
		// ----------------------------------------------------------------
		
		/// <summary>
		/// SoundPlayerRootのシングルトンにアクセスするためのクラス。
		/// classの直属クラスにして、親のクラスからアクセスできないようにして強制的に経由させています。
		/// </summary>
		private class PlayerRoot : SingletonMonoBehaviourWithCreator<SoundPlayerRoot, SoundPlayerRootFactory> {}
		
		/// <summary>
		/// SoundPlayerRootのオブジェクト生成
		/// </summary>
		private class SoundPlayerRootFactory : IGameObjectFactory
		{
			/// <summary>
			/// Loads the prefab from Resources/Prefabs/SoundPlayerRoot and instantiates it; the
			/// prefab has to carry the mixer reference SoundPlayerRoot reads in Init.
			/// </summary>
			public GameObject CreateGameObject()
			{
				var prefab = (GameObject)Resources.Load("Prefabs/SoundPlayerRoot");
				return UnityEngine.Object.Instantiate(prefab);
			}
		}
		
		// 音声再生クラスの生成
		private static TypeBGMPlayer<ID> CreateBGMPlayer<ID>(TypeAudioClipLoader<ID> loader, SoundGroupType soundType, int channelNum = 2, bool downloadOnDemand = false)
		{
			// Each call creates a fresh channel set under the root, which is why every player
			// property caches its instance.
			SoundChannel[] channels = PlayerRoot.Instance.CreateChannels(soundType, channelNum);
			var player = new TypeBGMPlayer<ID>(loader, channels, downloadOnDemand);
			// 解放前に停止させなければいけないので、解放前にコールバックを受けて停止させる
			loader.onPreDestoryResource += (clip => player.Stop(clip));
			return player;
		}
		private static TypeSEPlayer<ID> CreateSEPlayer<ID>(TypeAudioClipLoader<ID> loader, SoundGroupType soundType, int channelNum, bool downloadOnDemand = false)
		{
			SoundChannel[] channels = PlayerRoot.Instance.CreateChannels(soundType, channelNum);
			var player = new TypeSEPlayer<ID>(loader, channels, downloadOnDemand);
			// Same hook as for BGM: channels holding a clip are stopped before the loader frees
			// it.
			loader.onPreDestoryResource += (clip => player.Stop(clip));
			return player;
		}
		private static TypeSEPlayer<ID> CreateResourcesSEPlayer<ID>(Func<ID, string> getResourcesPathFunc, int maxCacheCount, AudioType audioType, SoundGroupType soundType, int channelNum)
		{
			// Only the Resources path function, cache size and audio type are given; the other
			// loader arguments are null.
			TypeAudioClipLoader<ID> loader = new TypeAudioClipLoader<ID>(null, null, getResourcesPathFunc, null, maxCacheCount, audioType);
			return CreateSEPlayer(loader, soundType, channelNum);
		}
		
		// サウンドグループごとの標準ボリューム値
		private static float GetDefaultVolume(SoundGroupType type)
		{
			// Master starts at full volume, every other group at 0.7, before the group ratio is
			// applied.
			return type == SoundGroupType.Master ? 1f : 0.7f;
		}
		
		// サウンドグループごとの標準ミュート値
		private static bool GetDefaultMute(SoundGroupType type)
		{
			return false;
		}
		
		// サウンドグループごとの音声レートの差分を吸収する補正値を取得する。
		// Master以外のGroupでソースから音量の値がそのまま渡っている場合は、この値で補正する。
		private static float GetActualVolumeRatio(SoundGroupType type)
		{
			// Multiplier between a group's saved setting and what reaches the mixer; a type
			// without a case passes through unchanged.
			switch (type)
			{
				case SoundGroupType.Master: return 1f;
				case SoundGroupType.BGM: return 0.2f;
				case SoundGroupType.SE: return 0.54f;
				case SoundGroupType.Voice: return 1f;
			}
			return 1f;
		}
		
		private static string GetVolumePreferenceKey(SoundGroupType type)
		{
			// Each group has its own PlayerPrefs key; a type without a case gets null.
			switch (type)
			{
				case SoundGroupType.Master: return "raldator_master_volume";
				case SoundGroupType.BGM: return "raldator_bgm_volume";
				case SoundGroupType.SE: return "raldator_se_volume";
				case SoundGroupType.Voice: return "raldator_voice_volume";
			}
			return null;
		}
		private static string GetMutePreferenceKey(SoundGroupType type)
		{
			switch (type)
			{
				case SoundGroupType.Master: return "raldator_master_mute";
				case SoundGroupType.BGM: return "raldator_bgm_mute";
				case SoundGroupType.SE: return "raldator_se_mute";
				case SoundGroupType.Voice: return "raldator_voice_mute";
			}
			return null;
		}
	}
}
