/*
 * Draws one tower ranking row: total deck parameter, rank, name, player rank, a self marker, and
 * the main deck's card icons. The first main-deck card goes in the leader grid and the others in
 * the member grid. Buttons open a deck detail popup or a card detail popup. Missing data sends an
 * error report and leaves the cell undrawn.
 */
using System.Linq;
using Quaritro.Card;
using Quaritro.Card.DeckEdit.BattleDeckEdit;
using Quaritro.Model;
using UnityEngine;
using UnityEngine.UI;
using RALDATOR;
using RALDATOR.UpperView;

namespace Quaritro.EventRanking
{
	/// <summary>
	/// タワーイベントランキングのセル
	/// </summary>
	public class TowerEventRankingCell : MonoBehaviour
	{
		[SerializeField] private Text _deckParameterText;
		[SerializeField] private Text _rankingNumberText;
		[SerializeField] private Text _playerNameText;
		[SerializeField] private Text _playerRankText;
		[SerializeField] private Button _deckDetailButton;
		[SerializeField] private Transform _leaderCardGrid;
		[SerializeField] private Transform _memberCardGrid;
		[SerializeField] private GameObject _selfIconObject;
		[SerializeField] private CardDetailController _cardDetailPopup;
		[SerializeField] private SmallThumbnailItemController _cardIconPrototype;
		[SerializeField] private TowerEventRankingDeckPopupController _deckDetailPopup;

		public void DrawData(TowerEventRankingPlayerData playerData)
		{
			// A null player or a null deck list is reported and the cell is left as it was.
			if (playerData == null || playerData.deck == null)
			{
				ErrorReportApi.SendClientErrorReport("neccesary data is null, so could not show tower ranking cell.");
				return;
			}

			// メインデッキを取り出す
			var mainDeck = playerData.deck.FirstOrDefault(x => x.main_sub == MainSub.main);
			// A main deck with at least one card is required, because card 0 is used as the
			// leader.
			if (mainDeck == null || mainDeck.card_list == null || mainDeck.card_list.Count == 0)
			{
				ErrorReportApi.SendClientErrorReport("neccesary data is null, so could not draw tower ranking cell.");
				return;
			}

			_deckParameterText.text = StringUtil.CreateCommaSeparatedNumber(playerData.total_param);
			_rankingNumberText.text = StringUtil.CreateCommaSeparatedNumber(playerData.level_rank);
			_playerNameText.text = playerData.nickname;
			_playerRankText.text = playerData.rank.ToString();

			// The deck button opens a popup drawn from the same player data as this row.
			_deckDetailButton.onClick.AddSingleListener(() =>
			{
				var popup = UpperViewManager.CreateAndShow(_deckDetailPopup);
				popup.DrawData(playerData);
			});

			_selfIconObject.SetActive(playerData.is_self);

			// カード表示をいったん破棄する
			foreach (Transform child in _leaderCardGrid)
			{
				// Icons from an earlier draw are removed so that redrawing a cell does not add
				// duplicates.
				Destroy(child.gameObject);
			}

			foreach (Transform child in _memberCardGrid)
			{
				Destroy(child.gameObject);
			}

			// With five cards, one icon goes in the leader grid and four in the member grid.
			CreateCardIcon(playerData.dlap_uid, mainDeck.card_list[0], _leaderCardGrid);
			for (var i = 1; i < mainDeck.card_list.Count; i++)
			{
				CreateCardIcon(playerData.dlap_uid, mainDeck.card_list[i], _memberCardGrid);
			}
		}

		private void CreateCardIcon(int playerId, CardSummaryDto cardData, Transform cardGrid)
		{
			// Each clone is activated explicitly, so the prototype itself can stay inactive.
			var createdIcon = Instantiate(_cardIconPrototype, cardGrid);
			createdIcon.gameObject.SetActive(true);

			createdIcon.DrawData(new ThumbnailDrawData(cardData, 1f, DefaultThumbnailType.NotSet, new bool[] { true, true }), CardStatusType.level);

			// The same action is used for both tap and long tap, and a null card opens nothing.
			var action = (UnityEngine.Events.UnityAction)(() =>
			{
				if (cardData == null)
				{
					return;
				}

				var popup = UpperViewManager.CreateAndShow(_cardDetailPopup);
				popup.Initialize(cardData, false, null, true, null, false);
			});

			createdIcon.onClick.AddSingleListener(action);
			createdIcon.onLongTap.AddSingleListener(action);
		}
	}
}
