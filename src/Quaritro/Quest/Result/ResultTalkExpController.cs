/*
 * Shows a partner's talk-experience gain and any talk bonus on the quest result screen. Initialize
 * must run first. It fills the name label, seeds the talk gauge with the earlier value and the
 * threshold list, and places a card thumbnail at 0.7 scale. StartAnimation fills the gauge to
 * before plus add, lights talk icons as thresholds are passed, and then waits on a bonus popup if
 * one was given. SkipAnimation jumps to the same total and lights every threshold reached, without
 * effects.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.UI;
using RALDATOR.UpperView;

namespace Quaritro.Quest.Result
{
	public class ResultTalkExpController : MonoBehaviour
	{
		[SerializeField]
		private QuestMissionCompleteBonusPopup pfAllClearPopup;

		[SerializeField]
		private Text CharaName;

		[SerializeField]
		private GameObject PartnerThumbnail;

		[SerializeField]
		private QuestPlayTalkGaugeController _talkGaugeController;

		[SerializeField]
		private FilledGauge TalkExpGauge;
		private QuestPlace _place;
		private TalkExpInfo TalkExpInfo;
		private Model.GiveBonus _talkBonus;

		public void Initialize(TalkExpInfo talkExpInfo, Model.GiveBonus talkBonus, QuestPlace stage)
		{
			_place = stage;
			TalkExpInfo = talkExpInfo;
			_talkBonus = talkBonus;
			CharaName.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_result_quest_name"), stage.chara_name);
			_talkGaugeController.Init(TalkExpInfo.before, talkExpInfo.talk_exp_list);
			GameObject gameObject = UnityEngine.Object.Instantiate(PartnerThumbnail, base.transform);
			gameObject.GetComponent<Card.SmallThumbnailItemController>().DrawData(new Card.ThumbnailDrawData
			{
				m_card_id = stage.MQuest.m_card_id,
				default_image_type = Card.DefaultThumbnailType.NotSet,
				display_limit_break_flag = stage.MQuest.display_limit_break_flag,
				scale = 0.7f
			}, Card.CardStatusType.none);
			gameObject.transform.localPosition = new Vector3(-254f, -8f);
		}

		public IEnumerator StartAnimation()
		{
			TalkExpGauge.onChangeValue.AddListener(delegate(float progress)
			{
				// Progress arrives as a fraction, so it is truncated to a whole percent and
				// compared with the threshold GetNearest picks. For example, 0.537 becomes 53, and
				// the icon lights only if 53 is at least that threshold.
				int percent = (int)(progress * 100f);
				int nearest = CalculateUtil.GetNearest(TalkExpInfo.talk_exp_list, percent);
				if (percent >= nearest)
				{
					_talkGaugeController.ActiveTalkIcon(nearest);
				}
			});
			yield return _talkGaugeController.SetValueAndWait(TalkExpInfo.before + TalkExpInfo.add);
			// The popup shows only when a bonus was passed to Initialize, converted using this
			// place's quest id.
			if (_talkBonus != null)
			{
				bool closed = false;
				UpperViewManager.CreateAndShow(pfAllClearPopup, UpperViewMode.Popup).Init(SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_talk_complete_bonus_popup_title"), SingletonBehaviour<ExternalTextController>.Instance.GetText("routine_talk_complete_bonus_popup_body"), _talkBonus.ToMQuestMissionCompleteBonus(_place.m_quest_id), delegate
				{
					closed = true;
				});
				yield return new WaitUntil(() => closed);
			}
		}

		public void SkipAnimation()
		{
			int talkExp = TalkExpInfo.before + TalkExpInfo.add;
			_talkGaugeController.SetValueImmediate(talkExp);
			var talk_exp_list = TalkExpInfo.talk_exp_list;
			foreach (int threshold in talk_exp_list)
			{
				if (talkExp >= threshold)
				{
					_talkGaugeController.ActiveTalkIcon(threshold, useEffect: false);
				}
			}
		}
	}
}
