/*
 * Builds and shows the popup listing the two conditions for opening a story route's latter half.
 * Each condition is a cell with localized text, a met flag and a button action. The first cell
 * moves to story selection for the condition stage, and the second starts the quest flow.
 */
using System.Collections;
using Quaritro.Quest.Main;
using Quaritro.Quest;
using Quaritro.Story;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR.Sound;
using RALDATOR;
using RALDATOR.UI;
using RALDATOR.UpperView;

//廃止予定
namespace Quaritro
{
	public class PopupUtil : MonoBehaviour
	{
		#region inspecotor fields

		[SerializeField]
		private StorySecondReleaseConditonPopup pfLatterHalfConditionPopup = null;
	
		#endregion

		/// <summary>
		/// Hides the MonoBehaviour method so coroutines started here run on the ContentsDataManager
		/// singleton instead of this component.
		/// </summary>
		public void StartCoroutine(IEnumerator routine)
		{
			SingletonBehaviour<ContentsDataManager>.Instance.StartCoroutine(routine);
		}

		/// <summary>
		/// 後半開放条件ポップアップを生成して、表示する
		/// </summary>
		/// <param name="route">条件情報</param>
		public void ShowReleaseConditionPopup(StoryRouteMainDto route)
		{
			var ext = SingletonBehaviour<ExternalTextController>.Instance;

			// The description template receives the condition series name; the intimacy cell below
			// receives the character name and the required rank.
			var firstHalfData = new StorySecondReleaseConditonCell.CellData(
				string.Format(ext.GetText("story_second_release_popup_complete_firsthalf_description"), route.ConditionSeriesName),
				ext.GetText("story_second_release_popup_complete_firsthalf_button"),
				route.IsCompleteFirstHalf,
				() =>
				{
					this.GotoStorySelectfirstHalf(route);
				});

			var intimacyData = new StorySecondReleaseConditonCell.CellData(
				string.Format(ext.GetText("story_second_release_popup_achieve_intimacy_rank_descriprion"), route.chara_name, route.ConditionIntimacyRank.ToString()),
				ext.GetText("story_second_release_popup_achieve_intimacy_rank_button"),
				route.IsEnoughIntimacyRank,
				() => { StartCoroutine(QuestStartUtil.StartQuest()); });

			// The popup is instantiated from the serialized prefab and then filled with the title,
			// description and both cells.
			var popup = UpperViewManager.CreateAndShow<StorySecondReleaseConditonPopup>(this.pfLatterHalfConditionPopup,
				UpperViewMode.Popup, UpperViewLayer.Popup);
			popup.Initialize(ext.GetText(
					"story_second_release_popup_title"),
			ext.GetText("story_second_release_popup_description"), firstHalfData, intimacyData);
		}

		/// <summary>
		/// 前半ステージを選択する画面に移動
		/// </summary>
		private void GotoStorySelectfirstHalf(StoryRouteMainDto route)
		{
			SceneTransitionManager.GotoScene(SceneType.StorySelect,
			new Quaritro.Story.Main.StorySelectParam(route.ConditionSeriesId,
			route.ConditionStageId, route.ConditionRouteId), TransitionType.FadeBlack);
		}

	}
}
