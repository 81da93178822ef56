/*
 * Drives the bonus tap effect through Animator triggers and the isTap bool. Each Play call stores
 * a callback that the matching Anim_ event method later invokes, and a null callback is skipped.
 */
using System;
using UnityEngine;
using Quaritro.Battle;
using Quaritro.Common;
using Quaritro;
using RALDATOR.Sound;

namespace Quaritro.Battle.Play
{
	public class BattlePlayTapAnimationController : MonoBehaviour
	{
		#region SerializeField

		[SerializeField]
		Animator _animator;

		#endregion

		#region private method
		/// <summary>
		/// Kept after use, so a later Anim_AppearEnd with no new Play call invokes it again.
		/// </summary>
		private Action _onAppearEnd;
		private Action _onStartEnd;
		#endregion

		#region Animation 用 method
		/// <summary>
		/// BONUS出現時のアニメーションを再生する
		/// </summary>
		/// <param name="onAppearEnd">表示が終わった時に、コールされるcallback</param>
		public void PlayBonusAppearAnimation(Action onAppearEnd)
		{
			this._onAppearEnd = onAppearEnd;
			this._animator.SetTrigger("BonusAppearTrigger");
		}

		/// <summary>
		/// BONUS成功待ちに遷移する。
		/// </summary>
		public void ResetBonusAnimation()
		{
			this._animator.SetTrigger("BonusTapWaitTrigger");
		}

		/// <summary>
		/// BONUS成功時、アニメーションを再生
		/// </summary>
		/// <param name="onStartEnd">表示が終わった時にコールされるcallback</param>
		public void PlayBonusStartAnimation(Action onStartEnd)
		{
			this._onStartEnd = onStartEnd;
			// isTap is only ever set to true here; ResetBonusAnimation fires a trigger without
			// clearing it.
			this._animator.SetBool("isTap", true);
		}
		#endregion

		#region Animation Event method
		/// <summary>
		/// BONUS START表示Callback
		/// </summary>
		void Anim_StartEnd()
		{
			if (this._onStartEnd != null)
			{
				this._onStartEnd();
			}
		}

		/// <summary>
		/// BONUS出現表示Callback
		/// </summary>
		void Anim_AppearEnd()
		{
			if (this._onAppearEnd != null)
			{
				this._onAppearEnd();
			}
		}

		private void Anim_SE(int soundId)
		{
			// For example, 401 plays se_401.
			SoundManager.SE.Play(string.Format("se_{0}", soundId));
		}
		#endregion
	}
}
