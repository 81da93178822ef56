/*
 * Animates the mission diamonds on a quest result screen and can show a complete-bonus popup.
 * Initialize must run first. It stores the missions and bonus, sets each diamond's starting state
 * from its mission status, and decides whether the popup is due. StartAnimation then grows the
 * newly cleared diamonds one at a time, half a second apart, and waits on the popup. SkipAnimation
 * sets those diamonds to full size at once and starts the popup without waiting for it.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RALDATOR.UpperView;

namespace Quaritro.Quest.Result
{
	public class ResultMissionController : SceneControllerBase
	{
		[SerializeField]
		private List<RectTransform> DiamondList;

		[SerializeField]
		private QuestMissionCompleteBonusPopup AllClearPopup;

		[SerializeField]
		private List<GameObject> MissionClearEffectList;

		private IList<Model.MQuestMission> MissionList;

		private bool isDisplayAllClearPopup;

		private Model.MQuestMissionCompleteBonus completeBonus;

		public void Initialize(IList<Model.MQuestMission> missionList, Model.MQuestMissionCompleteBonus completeBonus)
		{
			MissionList = missionList;
			this.completeBonus = completeBonus;
			// MissionList is indexed by diamond position, so it needs at least as many entries as
			// DiamondList. Missions cleared earlier show at once, and newly cleared ones start at
			// zero scale so they can be grown later.
			for (int i = 0; i < DiamondList.Count; i++)
			{
				switch (MissionList[i].clear_status)
				{
				case Model.MissionStatus.cleared:
					DiamondList[i].gameObject.SetActive(true);
					break;
				case Model.MissionStatus.clear:
					DiamondList[i].localScale = Vector3.zero;
					break;
				case Model.MissionStatus.not_clear:
				default:
					DiamondList[i].gameObject.SetActive(false);
					break;
				}
			}
			// The popup is due only when every mission is cleared or newly cleared and at least
			// one is newly cleared. For example, cleared, clear, cleared qualifies, but all
			// cleared does not.
			if (MissionList.All((Model.MQuestMission m) => m.clear_status == Model.MissionStatus.cleared || m.clear_status == Model.MissionStatus.clear) && MissionList.ToList().Exists((Model.MQuestMission m) => m.clear_status == Model.MissionStatus.clear))
			{
				isDisplayAllClearPopup = true;
			}
		}

		public IEnumerator StartAnimation()
		{
			for (int i = 0; i < DiamondList.Count; i++)
			{
				switch (MissionList[i].clear_status)
				{
				case Model.MissionStatus.clear:
					break;
				default:
					continue;
				}
				DiamondList[i].DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBack).Play();
				MissionClearEffectList[i].gameObject.SetActive(value: true);
				yield return new WaitForSeconds(0.5f);
			}
			yield return ShowAndWaitPopup();
			yield return new WaitForSeconds(0.5f);
		}

		public void SkipAnimation()
		{
			for (int i = 0; i < DiamondList.Count; i++)
			{
				switch (MissionList[i].clear_status)
				{
				case Model.MissionStatus.clear:
					DiamondList[i].localScale = Vector3.one;
					break;
				}
			}
			StartCoroutine(ShowAndWaitPopup());
		}

		private IEnumerator ShowAndWaitPopup()
		{
			if (isDisplayAllClearPopup)
			{
				// The flag is reset before the popup is shown, so it appears at most once even if
				// both the full animation and the skip reach this point.
				isDisplayAllClearPopup = false;
				QuestMissionCompleteBonusPopup popup = UpperViewManager.CreateAndShow(AllClearPopup, UpperViewMode.Popup);
				bool isClose = false;
				popup.Init(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_mission_complete_bonus_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_mission_complete_bonus_popup_body"), completeBonus, delegate
				{
					isClose = true;
				});
				yield return new WaitUntil(() => isClose);
			}
		}
	}
}
