/*
 * Plays the reward part of a quest result screen. Talk experience, mission results and dropped
 * items are each shown by their own controller, in that order, with a 0.2 s pause between them.
 * Initialize fills the three controllers from the finish result and starts the StartAnimation
 * coroutine. OnTap, called for each tap, skips whichever section CurrentDisplayStatus names, and
 * once the state is Waiting it runs the finish callback. The replay button appears at the end only
 * when the result allows replay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Quaritro.Model;
using RALDATOR.ResourceLoader;
using UnityEngine;
using UnityEngine.UI;

namespace Quaritro.Quest.Result
{
    public class QuestResultRewardController : MonoBehaviour
    {
        [SerializeField]
        private ResultTalkExpController TalkExpController = default;
        [SerializeField]
        private ResultMissionController MissionController = default;
        [SerializeField]
        private ResultBonusListController BonusController = default;
        [SerializeField]
        private GameObject TapImage = default;
        [SerializeField]
        private Button _replayButton = default;

        private QuestFinishPostParameter QuestData;
        private DisplayStatus CurrentDisplayStatus;
        private Action _finishCallback = null;

        /// <summary>
        /// Passed to the drop list, which scales the root of every reward icon by it.
        /// </summary>
        private const float THUMB_SCALE = 0.94f;// 表示サイズ調整用

		private bool _isInitialized = false;
        private QuestFinishDto _dto = null;

		/// <summary>
		/// GetMissionList must return missions that match mission_progress by index, and
		/// mission_progress needs at least as many entries.
		/// </summary>
		public void Initialize(QuestFinishDto dto, QuestFinishPostParameter questData_, Action finishCallback_)
        {
            _finishCallback = finishCallback_;
            QuestData = questData_;
            _dto = dto;

            CurrentDisplayStatus = DisplayStatus.StandBy;


			// Only the area and quest ids are filled; the talk and mission controllers get this
			// small place, while the replay button uses questData_.questPlace.
			var questArea = new UAreaStage
			{
				m_area_id = QuestData.param.m_area_id
			};

			var questPlace = new QuestPlace
			{
				m_quest_id = QuestData.param.m_quest_id,
				area = questArea,
			};

			TalkExpController.Initialize(
				dto.quest_result.talk_exp_info,
				dto.quest_result.TalkBonus,
				questPlace);

			var missionList = dto.GetMissionList(QuestData);

			for (var i = 0; i < missionList.Count; i++)
			{
				missionList[i].clear_status = dto.quest_result.mission_progress[i];
			}

			MissionController.Initialize(missionList, questPlace.complete_bonus);
			BonusController.Initialize(dto.quest_result.drop_list, THUMB_SCALE);

			StartCoroutine(StartAnimation());

			_isInitialized = true;
			// The listener is added only when replay is allowed, and the button is shown at the
			// end under the same flag.
			if (dto.is_display_replay)
			{
				_replayButton.onClick.AddListener(() =>
				{
					StartCoroutine(QuestStartUtil.ReplayQuest(questData_.questPlace));
				});
			}

		}

        /// <summary>
        /// Each section's StartAnimation is awaited in full. The state is set before each section
        /// so that OnTap knows which one to skip.
        /// </summary>
        private IEnumerator StartAnimation()
        {
            CurrentDisplayStatus = DisplayStatus.TalkExp;

            yield return new WaitForSeconds(0.2f);
            yield return TalkExpController.StartAnimation();

            CurrentDisplayStatus = DisplayStatus.Mission;
            yield return new WaitForSeconds(0.2f);
            yield return MissionController.StartAnimation();

            CurrentDisplayStatus = DisplayStatus.BonusList;
            yield return new WaitForSeconds(0.2f);
            yield return BonusController.StartAnimation();

            CurrentDisplayStatus = DisplayStatus.Waiting;
            TapImage.SetActive(true);
			_replayButton.gameObject.SetActive(_dto.is_display_replay);
        }

        /// <summary>
        /// A skip moves the state on before calling the section's skip method, and StartAnimation
        /// later writes the same value once the skipped section returns.
        /// </summary>
        public void OnTap()
        {
            switch (CurrentDisplayStatus)
            {
                case DisplayStatus.StandBy:
                    {
                        CurrentDisplayStatus = DisplayStatus.TalkExp;
                    }
                    break;

                case DisplayStatus.TalkExp:
                    {
                        CurrentDisplayStatus = DisplayStatus.Mission;
                        TalkExpController.SkipAnimation();
                    }
                    break;

                case DisplayStatus.Mission:
                    {
                        CurrentDisplayStatus = DisplayStatus.BonusList;
                        MissionController.SkipAnimation();
                    }
                    break;

                case DisplayStatus.BonusList:
                    {
                        CurrentDisplayStatus = DisplayStatus.Waiting;
                        // The prompt and the replay button are shown from the skip's callback,
                        // which runs after every lot box animation has ended.
                        StartCoroutine(BonusController.SkipAnimation(() =>
                        {
                            TapImage.SetActive(true);
                            _replayButton.gameObject.SetActive(_dto.is_display_replay);
                        }));
                    }
                    break;

				case DisplayStatus.Waiting:
					if (_finishCallback != null)
					{
                        _finishCallback();
                        // Cleared after the call so that later taps in Waiting do nothing.
                        _finishCallback = null;
					}
					break;
            }
        }

        private enum DisplayStatus
        {
            StandBy = 0,
            TalkExp = 1,
            Mission = 2,
            BonusList = 3,
            Waiting = 4,
        }
    }
}
