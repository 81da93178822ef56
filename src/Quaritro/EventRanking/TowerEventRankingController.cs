/*
 * Fetches the tower ranking for an event and level, then fills the player's status labels and
 * rebuilds the list with one cell per ranked player. Level 0 stands for the player's own clear
 * level. Choosing a level in the level popup runs DrawData again with that level, which fetches
 * and redraws everything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.EventRanking
{
	/// <summary>
	/// タワーイベント報酬ランキングのコントローラー.
	/// </summary>
	public class TowerEventRankingController : MonoBehaviour
	{
		[SerializeField] private Text _levelNumberText;
		[SerializeField] private Text _rankingNumberText;
		[SerializeField] private Text _rankingTitleText;
		[SerializeField] private Text _levelButtonText;
		[SerializeField] private Button _levelListButton;
		[SerializeField] private Transform _rankingListGrid;
		[SerializeField] private GameObject _emptyTextObject;
		[SerializeField] private TowerEventRankingCell _rankingCellPrototype;
		[SerializeField] private TowerEventRankingLevelPopupController _levelPopupController;

		public IEnumerator DrawData(int eventId, int levelNumber)
		{
			// API叩く
			var isSuccess = false;
			TowerEventRankingDto rankingDto = null;

			// Waits for the request to finish. A failure, or a missing dto, leaves the panel as it
			// was.
			yield return new TowerEventRankingApi(eventId, levelNumber).ConnectAndWait<TowerEventRankingDto>(
				(success, dto) => { isSuccess = success; rankingDto = dto; });
			if (!isSuccess || rankingDto == null)
			{
				yield break;
			}

			if (rankingDto.tower_status == null)
			{
				// Without tower_status none of the labels can be filled, so this is reported and
				// drawing stops.
				ErrorReportApi.SendClientErrorReport("status data is null, so could not draw tower ranking panel.");
				yield break;
			}

			// 表示情報設定
			if (levelNumber == 0)
			{
				// With a clear level of 12, the button shows 12. With a clear level of 0, the
				// level stays 0 and the button text is hidden.
				levelNumber = rankingDto.tower_status.clear_level;
			}

			_rankingTitleText.text = rankingDto.tower_status.clear_level.ToString();
			// クリア階層が0の場合は未ランクイン
			if (rankingDto.tower_status.clear_level <= 0)
			{
				// A clear level of 0 or less counts as unranked, so the title text is hidden.
				_rankingTitleText.gameObject.SetActive(false);
				_rankingNumberText.text = SingletonBehaviour<ExternalTextController>
					.Instance.GetText("event_ranking_unranked_text");
			}
			// 集計対象外である場合
			else if (rankingDto.tower_status.level_rank <= 0)
			{
				// A cleared level with a level rank of 0 or less gets the aggregate text instead
				// of a number.
				_rankingNumberText.text = SingletonBehaviour<ExternalTextController>.Instance.GetText("event_top_ranking_in_aggregate");
			}
			else 
			{
				_rankingNumberText.text = string.Format(SingletonBehaviour<ExternalTextController>.Instance.GetText("event_ranking_ranking_bonus_ranking"), StringUtil.CreateCommaSeparatedNumber(rankingDto.tower_status.level_rank));
			}

			if (0 < rankingDto.tower_status.clear_level)
			{
				_levelNumberText.text = rankingDto.tower_status.clear_level.ToString();
			}
			else
			{
				_levelNumberText.text = SingletonBehaviour<ExternalTextController>.Instance
					.GetText("tower_event_ranking_no_clear_level_label");
			}
			_levelButtonText.text = levelNumber.ToString();
			_levelButtonText.gameObject.SetActive(0 < levelNumber);

			// The handler captures this draw's max level and chosen level. Picking a level starts
			// a fresh fetch and redraw.
			_levelListButton.onClick.AddSingleListener(() =>
			{
				var popup = UpperViewManager.CreateAndShow(_levelPopupController);
				popup.DrawData(rankingDto.max_level, levelNumber, level => StartCoroutine(this.DrawData(eventId, level)));
			});

			// ランキングリスト
			_rankingCellPrototype.gameObject.SetActive(false);

			//ランキングが存在していたら空テキストは隠したい
			// ランキングリストをいったん洗う
			foreach (Transform child in _rankingListGrid)
			{
				// Old cells are destroyed before new ones are built, so switching levels does not
				// keep earlier rows.
				Destroy(child.gameObject);
			}

			var isEmpty = rankingDto.level_rank_list == null || rankingDto.level_rank_list.Count == 0;
			_emptyTextObject.SetActive(isEmpty);

			// ランキングリスト表示
			if (isEmpty == false)
			{
				foreach (var playerData in rankingDto.level_rank_list)
				{
					// Each cell is cloned from the hidden prototype and activated before it is
					// drawn.
					var cellObj = Instantiate(_rankingCellPrototype, _rankingListGrid);
					cellObj.gameObject.SetActive(true);
					cellObj.DrawData(playerData);
				}
			}
		}
	}
}
