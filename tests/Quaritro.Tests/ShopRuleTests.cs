// The rules the shop's exchanges rest on: what each cost counts and shows (ExchangeShopCostManager), when an offer is sold out,
// the month's purchase limit (ShopListDto.CanBuyThisMonth), through the client's own code with the server stand-in's master database;
// and the server stand-in's own check of an exchange's cost and limit (exchange/finish).
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json.Nodes;
using Quaritro.ItemList;
using Quaritro.Shop;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class ShopRuleTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public ShopRuleTests(GameServerFixture server)
        {
            _server = server;
            HomeSetup.UseMasterDatabase(server);
        }

        [Theory]
        [InlineData(CostType.gem, 0, 140, 351, "ジェム")]          // the free and the paid gems, shown as the handed-out gem
        [InlineData(CostType.pay, 0, 40, 350, "有償ジェム")]        // the paid gems alone
        [InlineData(CostType.medal, 0, 7, 201, "メダル")]
        [InlineData(CostType.item, 353, 3, 353, "交換チケット")]
        public void EachCostCountsItsOwnItemsAndShowsItsItem(CostType type, int costId, int held, int shown, string name)
        {
            // Held: 100 free gems, 40 paid gems, 7 medals, 3 exchange tickets.
            ItemManager.InitalizeList(new List<UItemData>
            {
                new UItemData { m_item_id = 2, item_count = 100 }, new UItemData { m_item_id = 350, item_count = 40 },
                new UItemData { m_item_id = 201, item_count = 7 }, new UItemData { m_item_id = 353, item_count = 3 },
            });
            ItemManager.RequestMasterData();
            var manager = new ExchangeShopCostManager();
            var cost = new CostItem { cost_type = type, cost_id = costId };
            Assert.Equal(held, manager.GetHaveCountFromCostItem(cost));
            Assert.Equal(shown, manager.GetDisplayItemIdFromCostItem(cost));
            Assert.Equal(name, manager.GetCostNameFromExchangeShopData(new ExchangeShopItemDto { cost_type = type, cost_id = costId }));
        }

        [Theory]
        [InlineData(0, 5, false)]   // no limit
        [InlineData(3, 2, false)]
        [InlineData(3, 3, true)]
        public void AnOfferSellsOutAtItsLimitAndALimitOfZeroNever(int limit, int done, bool soldOut)
        {
            Assert.Equal(soldOut, new ExchangeShopItemDto { limit_count = limit, exchange_count = done }.IsOutOfStock);
            Assert.Equal(soldOut, new PaymentShopItemDto { limit_count = limit, buy_count = done }.IsOutOfStock);
        }

        [Theory]
        [InlineData(true, 0, 50000, 2000, true)]       // no monthly limit
        [InlineData(true, 10000, 8000, 2000, true)]
        [InlineData(true, 10000, 8000, 2001, false)]
        [InlineData(false, 0, 0, 120, false)]          // no shop status: never
        public void AMonthsPurchasesStayWithinItsLimit(bool status, int limit, int spent, int price, bool allowed)
        {
            var dto = new ShopListDto { shop_status = status ? new ShopStatusDto { monthly_payment_limit = limit, monthly_payment = spent } : null };
            Assert.Equal(allowed, dto.CanBuyThisMonth(price));
        }

        [Theory]
        [InlineData(250, "medal", 300, 1, 3601)]   // too few medals: AppErrorCode.CostInfoNotMatchedError
        [InlineData(900, "medal", 250, 1, 3601)]   // a cost other than the master's
        [InlineData(900, "medal", 300, 2, 1200)]   // past the card's limit of one
        [InlineData(900, "medal", 300, 1, 0)]
        public void TheServerTakesAnExchangeOnlyAtItsCostAndWithinItsLimit(int medals, string costType, int costCount, int count, int error)
        {
            using var http = new HttpClient();
            JsonNode Post(string api, Dictionary<string, string> form) { return JsonNode.Parse(http.PostAsync(_server.Endpoint + api, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result); }
            var uid = (string)Post("player/create", new Dictionary<string, string> { ["uid"] = "" })["data"]["uid"];
            _server.Admin("player", "{\"uid\":\"" + uid + "\",\"items\":{\"201\":" + medals + "}}");
            var answer = Post("exchange/finish", new Dictionary<string, string>
            {
                ["uid"] = uid, ["m_exchange_shop_id"] = "11", ["count"] = count.ToString(), ["cost_type"] = costType, ["cost_count"] = costCount.ToString(),
            });
            var state = (JsonObject)JsonNode.Parse(_server.Admin("player", "{\"uid\":\"" + uid + "\"}"));
            Assert.Equal(error, (int?)answer["error"]?["error_status"] ?? 0);
            Assert.Equal(error == 0 ? medals - 300 : medals, HomeSetup.Item(state, 201));
            Assert.Equal(error == 0 ? 1 : 0, state["cards"].AsArray().Count);
        }
    }
}
