/*
 * Loader-backed player whose Play defaults to a single non-looping shot at full volume; everything
 * else comes from TypeSoundPlayerWithLoader.
 */
using UnityEngine;
using RALDATOR.ResourceLoader;

namespace RALDATOR.Sound
{
	/// <summary>
	/// SE用のプレイヤークラス
	/// </summary>
	public class TypeSEPlayer<ID> : TypeSoundPlayerWithLoader<ID>
	{
		public TypeSEPlayer(TypeAudioClipLoader<ID> loader, SoundChannel[] channels, bool downloadOnDemand) :
			base(loader, channels, downloadOnDemand) {}
		
		public override AudioSource Play(ID id, float fadeDuration = 0f, bool loop = false, float volume = 1f)
		{
			return base.Play(id, fadeDuration, loop, volume);
		}
	}
}
