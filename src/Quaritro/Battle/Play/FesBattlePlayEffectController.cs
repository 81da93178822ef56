/*
 * Plays a fes battle's boss lines. SetEnemyInfo looks up start, win and lose voice records for the
 * enemy's character and shows the start comment right away. The private Anim_ methods later swap
 * the boss comment or play a voice from the stored records.
 */
using UnityEngine;
using Quaritro.Model;
using DG.Tweening;
using RALDATOR.ResourceLoader;
using RALDATOR.Sound;

namespace Quaritro.Battle.Play
{
	/// <summary>
	/// フェスバトル演出コントローラー
	/// </summary>
	[RequireComponent(typeof(Animator))]
	public class FesBattlePlayEffectController : BattlePlayEffectController
	{
		[SerializeField]
		private TextMesh _bossComment;
		
		private MClientVoice _startVoice;
		private MClientVoice _winVoice;
		private MClientVoice _loseVoice;
		
		/// <summary>
		/// When the enemy has no MCard, the method returns early and the three voice fields stay as
		/// they were before.
		/// </summary>
		public override void SetEnemyInfo(EnemyInfo enemy)
		{
			if(enemy.MCard == null)
				return;
			
			this._startVoice = GetVoice(CategoryType.fes_battle_start, enemy.MCard.m_chara_id);
			if(this._startVoice != null)
			{
				_bossComment.text = this._startVoice.comment;
			}
			
			// A voice that is not found stays null, and the matching Anim_ methods then do
			// nothing.
			this._winVoice = GetVoice(CategoryType.fes_battle_win, enemy.MCard.m_chara_id);
			this._loseVoice = GetVoice(CategoryType.fes_battle_lose, enemy.MCard.m_chara_id);
		}
		
		// 勝者ボス
		private void Anim_Set_Win_Comment()
		{
			if(this._winVoice != null)
			{
				_bossComment.text = this._winVoice.comment;
			}
		}
		
		// 敗者ボス
		private void Anim_Set_Lose_Comment()
		{
			if(this._loseVoice != null)
			{
				_bossComment.text = this._loseVoice.comment;
			}
		}
		
		/// <summary>
		/// Plays the stored start voice by its file name through the voice channel.
		/// </summary>
		private void Anim_Start_Voice()
		{
			if(this._startVoice != null)
			{
				SoundManager.Voice.Play(this._startVoice.voice_file_name);
			}
		}
		
		private void Anim_Win_Voice()
		{
			if(this._winVoice != null)
			{
				SoundManager.Voice.Play(this._winVoice.voice_file_name);
			}
		}
		
		private void Anim_Lose_Voice()
		{
			if(this._loseVoice != null)
			{
				SoundManager.Voice.Play(this._loseVoice.voice_file_name);
			}
		}
		
	}
}
