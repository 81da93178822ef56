/*
 * Holds the hall's teams of cards, each a list in which null marks an empty slot, and scores them.
 * The constructor and SetRecommendedDeck both resolve slots against CardManager.UCardList.
 * GetTotalParam and GetDeckCharaIds skip any team that still has an empty slot.
 */
using System.Collections.Generic;
using System.Linq;
using Quaritro.Card;

namespace Quaritro.MilkHall
{
  public class DeckMemberData
  {
    public List<List<CardSummaryDto>> decks {get; private set;}
    public List<CardSummaryDto> allCards {get; private set;}

    public DeckMemberData(MilkHallDeckDto[] deckData)
    {
      allCards = CardManager.UCardList;

      decks = new List<List<CardSummaryDto>>();
      foreach (MilkHallDeckDto dto in deckData) {
        var deck = new List<CardSummaryDto>();
        foreach (var orgCard in dto.members) {
          if (orgCard == null) {
            deck.Add(null);
            continue;
          }

          // Matches by card_number, and a card missing from the list leaves a null slot.
          var card = allCards.Find(c => c.card_number == orgCard.card_number);
          deck.Add(card);
        }
        decks.Add(deck);
      }
    }

    public void SetRecommendedDeck(List<List<int>> charaIds)
    {
      decks = new List<List<CardSummaryDto>>();
      foreach (var charaIdGroup in charaIds) {
        var deck = new List<CardSummaryDto>();
        foreach (var charaId in charaIdGroup) {
          // For each character id, fills the slot with the card that has the highest
          // total_attributes, or with null when the character has no card.
          var cardsOfChara = allCards.Where(card => card.character_id == charaId);
          if (cardsOfChara.Count() == 0) {
            deck.Add(null);
          } else {
            deck.Add(cardsOfChara.OrderByDescending(card => card.total_attributes).FirstOrDefault());
          }
        }
        decks.Add(deck);
      }
    }

    /// <summary>
    /// Keeps every team's slot count and only empties the slots.
    /// </summary>
    public void RemoveAll()
    {
      foreach (var deck in decks) {
        for (int i=0; i<deck.Count; i++) {
          deck[i] = null;
        }
      }
    }

    public int GetTotalParam()
    {
      int total = 0;
      foreach (var deck in decks) {
        // For example, teams [10, 20] and [30, empty] total 30, because the second team is
        // skipped.
        if (deck.Contains(null)) {
          continue;
        }

        total += deck.Sum(card => card.total_attributes);
      }
      return total;
    }

    public int[] GetDeckCharaIds()
    {
      var charaIds = new List<int>();
      foreach (var deck in decks) {
        if (deck.Contains(null)) {
          continue;
        }

        foreach (var card in deck) {
          charaIds.Add(card.character_id);
        }
      }
      return charaIds.ToArray();
    }
  }
}
