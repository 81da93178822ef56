/*
 * Routes the player into quests. Every StartQuest overload ends in CheckActiveQuestAndGo, which
 * fetches the area list and keeps it in the static areaListDto. When no quest is active it opens
 * area selection or runs a caller's transition; when one is active it resumes that quest in the
 * main quest scene. TransitionForFesQuest reads the stored list, so it runs only as the callback
 * after a successful fetch. ReplayQuest refetches the list and opens deck selection for the same
 * quest if it still exists.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quaritro.Model;
using Quaritro.Quest;
using Quaritro.Quest.AreaSelect;
using Quaritro.Quest.Main;
using UnityEngine;
using RALDATOR.Sound;
using RALDATOR.UpperView;

namespace Quaritro
{
	public static class QuestStartUtil
	{
		#region static members

		/// <summary>
		/// Shared between the fetch and the fes transition callback, and replaced by each fetch.
		/// </summary>
		private static AreaListDto areaListDto;

		// エリアセレクト画面
		public static IEnumerator StartQuest()
		{
			yield return CheckActiveQuestAndGo();
		}

		// エリアセレクト画面 カテゴリー指定
		public static IEnumerator StartQuest(AreaCategory areaCategory)
		{
			yield return CheckActiveQuestAndGo(areaCategory: areaCategory);
		}

		// 利用箇所
		// ・フェス導線
		// ・期間限定ステージへ
		public static IEnumerator StartQuest(int mFesId)
		{
			yield return CheckActiveQuestAndGo(() => TransitionForFesQuest(mFesId));
		}

		private static IEnumerator CheckActiveQuestAndGo(System.Action transitionCallback = null, AreaCategory? areaCategory = null)
		{
			areaListDto = new AreaListDto();
			bool succeeded = false;
			yield return new AreaListApi().ConnectAndWait<AreaListDto>((suc, dto) => { succeeded = suc; areaListDto = dto; });
			// On a failed request the coroutine ends with no scene change.
			if (!succeeded) { yield break; }

			// クエスト開始前なら画面遷移
			if (!areaListDto.quest_status.is_active_quest)
			{
				if (transitionCallback == null)
				{
					if (!areaCategory.HasValue)
					{
						SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect, areaListDto, TransitionType.BgChange);
					}
					else
					{
						var parameter = new QuestAreaSelectSceneParam(areaListDto, (AreaCategory)areaCategory);
						SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect, parameter, TransitionType.BgChange);
					}
				}
				else
				{
					transitionCallback();
				}
			}
			// クエスト開始直後なら遷移直前だったslimeに遷移する
			else
			{
				// The active quest's area is looked up in master data; only fes areas get their
				// fes data cached before resuming.
				var area = MasterDataRepository.area.FindAll().FirstOrDefault(d => d.m_area_id == areaListDto.quest_status.m_area_id);
				// フェスストーリーはChapterTop遷移を行うため必要なデータをここでつかむ
				if (area != null && area.m_fes_id > 0)
				{
					SingletonBehaviour<ContentsDataManager>.Instance.CacheMFesDataIfNull(area.m_fes_id, areaListDto.quest_status.is_revival);
				}

				var stage = areaListDto.PlayingStage;
				// An active quest without a playing stage is reported as a client error, and the
				// game returns to the boot scene.
				if (stage == null)
				{
					ErrorReportApi.SendClientErrorReport("active playing quest data is empty.");
					SceneTransitionManager.GotoScene(SceneType.Boot);
					yield break;
				}

				var questPlace = new Quaritro.Quest.QuestPlace()
				{
					m_quest_id = areaListDto.quest_status.m_quest_id,
					stamina_m_item_id = areaListDto.quest_status.stamina_m_item_id,
					stamina_cost = areaListDto.quest_status.stamina_cost,
					area = stage
				};
				var param = new QuestPlaySceneParam()
				{
					questPlace = questPlace,
					deckNumber = areaListDto.quest_status.deck_number
				};
				// Resuming skips the selection screens, so the quest BGM is started right after
				// this transition call.
				SceneTransitionManager.GotoScene(SceneType.QuestMain, param, TransitionType.BgChange);
				// 戦闘続行時の処理は、選択画面に遷移しないので、別処理を使う 
				SoundManager.BGM.Play("bgm03", 0.2f, true, 1.0f);
			}
		}

		// フェス導線が押されたときの遷移処理
		private static void TransitionForFesQuest(int mFesId)
		{
			// The count of event stages for this fes picks the target. Exactly one opens its stage
			// selection directly, more than one opens area selection on the events category, and
			// zero opens plain area selection.
			List<UAreaStage> areaStages = areaListDto.area.events;
			// エリアステージが1つだけならエリアをスキップ
			if (areaStages.Count(stage => stage.MArea.m_fes_id == mFesId) == 1)
			{
				SceneTransitionManager.GotoScene(SceneType.QuestStageSelect, areaStages.First(stage => stage.MArea.m_fes_id == mFesId), TransitionType.BgChange);
			}
			//フェスが複数
			else if (areaStages.Count(stage => stage.MArea.m_fes_id == mFesId) > 1)
			{
				SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect, new QuestAreaSelectSceneParam(areaListDto, AreaCategory.events), TransitionType.BgChange);
			}
			// フェスが終了してからボタンをおした時
			else
			{
				SceneTransitionManager.GotoScene(SceneType.QuestAreaSelect, areaListDto, TransitionType.BgChange);
			}
		}

		// リプレイ
		public static IEnumerator ReplayQuest(Quaritro.Quest.QuestPlace questPlace)
		{
			// Without a previous quest and its area there is nothing to replay, so the normal
			// start flow runs instead.
			if (questPlace == null || questPlace.area == null)
			{
				yield return StartQuest();
				yield break;
			}
			areaListDto = new AreaListDto();
			bool succeeded = false;
			yield return new AreaListApi().ConnectAndWait<AreaListDto>((suc, dto) => { succeeded = suc; areaListDto = dto; });
			if (!succeeded) { yield break; }

			bool isExistQuest = false;
			var area = areaListDto.AllStages.FirstOrDefault(d => d.m_area_stage_id == questPlace.area.m_area_stage_id);
			if (area != null)
			{
				var quest = area.quest_list.FirstOrDefault(d => d.m_quest_id == questPlace.m_quest_id);
				isExistQuest = quest != null;
				if (quest != null)
				{
					quest.area = area;
					SceneTransitionManager.GotoScene(SceneType.QuestDeckSelect, quest, TransitionType.BgChange);
				}
			}
			// 選択したクエストがなかった場合
			if (!isExistQuest)
			{
				// The stage or quest is no longer in the fetched list, so the player goes home.
				SceneTransitionManager.GotoScene(SceneType.Home, null, TransitionType.BgChange);
			}
		}
		#endregion

	}
}
