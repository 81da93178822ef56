/*
 * Sets up the challenge button for a fes battle. SetBattleButton starts a countdown to the end
 * time, wires the button to open friend selection for that battle, and shows or hides the amulet
 * message. Once the countdown runs out, the button is hidden.
 */
using System;
using Quaritro.Common;
using RALDATOR.UI;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UpperView;

namespace Quaritro.Battle
{
	/// <summary>
	/// フェスイベント式挑戦ボタンのコントローラー
	/// </summary>
	public class FesBattleButtonController : MonoBehaviour
	{
		[SerializeField]
		private Button _battleButton;
		[SerializeField]
		private Text _timeLimit;
		[SerializeField]
		private CountdownTimerText _restTimeText;
		[SerializeField]
		private Transform _messageAmuletsGrid;
		
		//フェスイベント挑戦ボタンに紐づくバトルID
		private int _mBattleId;

		private void Awake()
		{
			// The timeout listener is added once here, so every countdown started later hides the
			// button when it expires.
			this._restTimeText.onTimeOut.AddListener(() => this.Hide());
		}

		public void SetBattleButton(int mBattleId, DateTime? limit_end_date, ActiveEffectInfo effect)
		{
			this._mBattleId = mBattleId;
			// limit_end_date must have a value, because Value on a null Nullable throws. The
			// remaining seconds are the end time minus the server's current date. For example, an
			// end time one hour after now_date gives 3600.
			this._restTimeText.SetRestSecond((float)(limit_end_date.Value - SingletonBehaviour<ContentsDataManager>.Instance.commonData.now_date).TotalSeconds, true);
			// Listeners from an earlier call are cleared so one press starts one transition.
			this._battleButton.onClick.RemoveAllListeners();
			// The lambda captures the mBattleId of this call, and that ID goes into both the stage
			// and the post parameter.
			this._battleButton.onClick.AddListener(() =>
			{
				SceneTransitionManager.GotoScene(SceneType.BattleFriendSelect, new BattleDeckSelectSceneParam
				{
					selectStage = new Quaritro.Quest.BattlePlace
					{
						m_battle_id = mBattleId
					},
					postParam = new BattleInfoPostParameter()
					{
						m_battle_id = mBattleId
					}
				}, transition: TransitionType.BgChange);
			});
			
			// The amulet message is built and shown only for a non-null effect whose
			// is_active_effect is set, and the grid is hidden in every other case.
			if (effect != null && effect.is_active_effect)
			{
				new MessageAmuletsObjectManager().ShowAmuletsMessageObject(this._messageAmuletsGrid,
					effect.label_text, true);
				this._messageAmuletsGrid.gameObject.SetActive(true);
			}
			else
			{
				this._messageAmuletsGrid.gameObject.SetActive(false);
			}
		}

		public void SetData(DateTime currentDateTime, DateTime startDateTime, DateTime endDateTime)
		{
			
		}

		/// <summary>
		/// Show and Hide change only the button object and leave the amulet grid as it is.
		/// </summary>
		public void Show()
		{
			this._battleButton.gameObject.SetActive(true);
		}

		public void Hide()
		{
			this._battleButton.gameObject.SetActive(false);
		}

		
	}
}
