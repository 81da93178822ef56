// The rules the card screens rest on, through the client's own code with the master database the server stand-in hands out:
// the list's filters and sorts (CardListUtil.FilterAndSort, the CardSort comparers, TotalSort), the level-up experience and
// cost sums and the level cap, and the sell price a discard adds up.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Quaritro.Card;
using Quaritro.CardList;
using Quaritro.Model;
using UnityEngine;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class CardRuleTests : IClassFixture<GameServerFixture>
    {
        public CardRuleTests(GameServerFixture server)
        {
            HomeSetup.UseMasterDatabase(server);
        }

        static CardSummaryDto Card(int number, int mCardId, int level, int limitBreak = 0, int exp = 0)
        {
            return new CardSummaryDto { card_number = number, m_card_id = mCardId, card_level = level, limit_break = limitBreak, card_exp = exp, add_params = "0,0,0" };
        }

        // SSR green, SR red, R green (two limit breaks), R blue, N blue: levels 3, 7, 1, 5, 2; characters 2, 1, 2, 3, 3.
        static List<CardSummaryDto> Cards()
        {
            return new List<CardSummaryDto> { Card(1, 5001, 3), Card(2, 1001, 7), Card(3, 2001, 1, 2), Card(4, 3001, 5), Card(5, 5002, 2) };
        }

        [Theory]
        [InlineData(WhereType.All, OrderByType.Rarity, true, new[] { 5001, 1001, 3001, 2001, 5002 })]
        [InlineData(WhereType.All, OrderByType.Rarity, false, new[] { 5002, 2001, 3001, 1001, 5001 })]
        [InlineData(WhereType.All, OrderByType.Level, false, new[] { 2001, 5002, 5001, 3001, 1001 })]
        [InlineData(WhereType.All, OrderByType.GetDateTime, true, new[] { 5002, 3001, 2001, 1001, 5001 })]
        [InlineData(WhereType.All, OrderByType.LimitBreakCount, true, new[] { 2001, 5001, 1001, 3001, 5002 })]
        [InlineData(WhereType.All, OrderByType.Character, false, new[] { 1001, 2001, 5001, 5002, 3001 })]
        [InlineData(WhereType.All, OrderByType.TotalAttributes, true, new[] { 5001, 1001, 3001, 2001, 5002 })]
        [InlineData(WhereType.All, OrderByType.Power, true, new[] { 1001, 5001, 3001, 2001, 5002 })]
        [InlineData(WhereType.All, OrderByType.Tech, true, new[] { 5001, 1001, 3001, 2001, 5002 })]
        [InlineData(WhereType.All, OrderByType.Speed, true, new[] { 5001, 3001, 1001, 2001, 5002 })]
        [InlineData(WhereType.Power, OrderByType.Rarity, true, new[] { 1001 })]
        [InlineData(WhereType.Tech, OrderByType.Level, true, new[] { 5001, 2001 })]
        [InlineData(WhereType.Speed, OrderByType.Level, false, new[] { 5002, 3001 })]
        public void TheListFiltersByColourAndSortsEachWay(WhereType where, OrderByType orderBy, bool descending, int[] expected)
        {
            var sorted = CardListUtil.FilterAndSort(Cards(), where, orderBy, descending);
            Assert.Equal(expected, sorted.Select(c => c.m_card_id).ToArray());
        }

        [Fact]
        public void SelectableCardsComeFirstKeepingTheirOrder()
        {
            var cards = Cards();
            cards.ForEach(c => c.IsSelectable = c.m_card_id != 1001 && c.m_card_id != 3001);
            var sorted = CardListUtil.FilterAndSort(cards, WhereType.All, OrderByType.Rarity, true, isSelectableFirst: true);
            Assert.Equal(new[] { 5001, 2001, 5002, 1001, 3001 }, sorted.Select(c => c.m_card_id).ToArray());
        }

        [Theory]
        [InlineData(typeof(LevelSort), new[] { 2001, 5002, 5001, 3001, 1001 })]
        [InlineData(typeof(GetDateSort), new[] { 5001, 1001, 2001, 3001, 5002 })]
        [InlineData(typeof(PowerSort), new[] { 1001, 5001, 3001, 2001, 5002 })]
        [InlineData(typeof(TechSort), new[] { 5001, 1001, 3001, 2001, 5002 })]
        [InlineData(typeof(SpeedSort), new[] { 5001, 3001, 1001, 2001, 5002 })]
        [InlineData(typeof(TotalSort), new[] { 5001, 1001, 3001, 2001, 5002 })]
        public void EachCardSortOrdersTheCards(System.Type sort, int[] expected)
        {
            var cards = Cards();
            cards.Sort((AbstractCardSort)System.Activator.CreateInstance(sort));
            Assert.Equal(expected, cards.Select(c => c.m_card_id).ToArray());
        }

        [Fact]
        public void TheAttributesGrowFromTheMinimumToTheMaximumOverTheRaritysLevels()
        {
            // SR (levels 1-40): 120 + (600 - 120) / 39 * 6 at level 7, each attribute cut to a whole number.
            var sr = Card(1, 1001, 7);
            Assert.Equal(new[] { 193, 145, 129 }, new[] { sr.power, sr.technique, sr.speed });
            Assert.Equal(467, sr.total_attributes);
            Assert.Equal(new[] { 120, 90, 80 }, new[] { Card(1, 1001, 1).power, Card(1, 1001, 1).technique, Card(1, 1001, 1).speed });
        }

        [Theory]
        // The experience still missing from the level's rows (need_exp = level * 100) up to the target, less what the card holds.
        [InlineData(1001, 1, 0, 0, 2, 100, 20)]
        [InlineData(1001, 3, 50, 0, 6, 1150, 20)]
        [InlineData(1001, 18, 0, 2, 21, 5700, 30)]
        [InlineData(5001, 1, 0, 1, 36, 63000, 35)]
        [InlineData(5002, 1, 0, 4, 20, 19000, 20)]
        public void LevelUpCostsTheMissingExperienceUpToTheCapOfTheLimitBreaks(int mCardId, int level, int exp, int limitBreak, int target, int cost, int maxLevel)
        {
            var card = Card(1, mCardId, level, limitBreak, exp);
            Assert.Equal(cost, card.GetRequiredExp(target));
            // 5 levels below the rarity's maximum for each limit break still to come.
            Assert.Equal(maxLevel, card.max_level);
            Assert.Equal(level * 100, card.max_exp);
        }

        [Fact]
        public void AtTheCapTheGaugeShowsThePreviousLevelsExperienceAsFull()
        {
            var card = Card(1, 2001, 10, 0, 0);
            Assert.Equal(10, card.max_level);
            Assert.Equal(900, card.max_exp);
            Assert.Equal(900, card.GetCurrentExp());
        }

        [Theory]
        // The medals a discarded card brings: its rarity's base price for each limit break and the card itself.
        [InlineData(5002, 0, 50)]
        [InlineData(2001, 0, 100)]
        [InlineData(1001, 2, 900)]
        [InlineData(5001, 4, 5000)]
        public void ACardSellsForItsRaritysPriceTimesItsLimitBreaksPlusOne(int mCardId, int limitBreak, int price)
        {
            var card = Card(1, mCardId, 1, limitBreak);
            Assert.Equal(price, card.SellPrice);
            Assert.Equal(price, new ThumbnailDrawData(card, 1f, DefaultThumbnailType.NoImage).price);
        }
    }
}
