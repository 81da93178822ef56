// Stand-in for the game's API and download server: the answers for ShopList, the gem purchase, exchanges, histories.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The shop this server runs: the gem packs sold for money (never paid here: billing answers unpaid) and the exchanges.
    public static class Shops
    {
        public const int PaidGemItemId = 350;     // gems bought (item_type gem_purchase)
        public const int HandoutGemItemId = 351;  // gems handed out (gem_handout): the gem cost's icon and name
        public const int TicketItemId = 353;      // the item exchange's ticket
        public const int EventMedalItemId = 354;  // the event exchange's medal
        public const int MonthlyLimit = 0;        // no monthly cap on payments

        public sealed class Pack
        {
            public int PaymentId, PriceId, Price, Gems, LimitCount;
            public string ProductId, Name, Description;
            public bool Limited;                  // the limited tab's (payment_limit) rather than the gem tab's
            public (int item, int count)[] Extra = new (int, int)[0];
        }

        public static readonly Pack[] Packs =
        {
            new Pack { PaymentId = 1, PriceId = 101, ProductId = "gem_60", Name = "ジェム60個", Price = 120, Gems = 60, Description = "" },
            new Pack { PaymentId = 2, PriceId = 102, ProductId = "gem_500", Name = "ジェム500個", Price = 980, Gems = 500, Description = "おトク" },
            new Pack { PaymentId = 3, PriceId = 103, ProductId = "gem_pack_start", Name = "はじめてパック", Price = 480, Gems = 300, Description = "", Limited = true,
                LimitCount = 1, Extra = new[] { (301, 3) } },
        };

        // A tab (group) of exchanges: its display type names the list it goes to in shop/list.
        public sealed class Group
        {
            public int Id;
            public string Display, TabName, Comment, Banner;
            public (string type, int id)[] Costs = new (string, int)[0];   // the costs the group's header counts
        }

        public static readonly Group[] Groups =
        {
            new Group { Id = 1, Display = "gem", TabName = "アイテム", Comment = "ジェムをアイテムと交換できます" },
            new Group { Id = 2, Display = "medal_card", TabName = "カード", Comment = "" },
            new Group { Id = 3, Display = "medal_stone", TabName = "珠", Comment = "" },
            new Group { Id = 4, Display = "item", TabName = "交換所", Comment = "交換チケットで交換できます", Banner = "shop/exchange_banner_4.png", Costs = new[] { ("item", TicketItemId) } },
            new Group { Id = 5, Display = "event", TabName = "イベント", Comment = "イベントメダルで交換できます", Costs = new[] { ("item", EventMedalItemId) } },
        };

        public sealed class Exchange
        {
            public int Id, GroupId, CostCount, GiveId, GiveCount, LimitCount;
            public string CostType, GiveType, Name;
            public int CostId;                    // the item of an item cost
        }

        public static readonly Exchange[] Exchanges =
        {
            new Exchange { Id = 1, GroupId = 1, CostType = "gem", CostCount = 30, GiveType = "item", GiveId = 301, GiveCount = 1, Name = "蒼き月の珠【小】" },
            new Exchange { Id = 2, GroupId = 1, CostType = "gem", CostCount = 50, GiveType = "card_limit", GiveCount = 5, LimitCount = 10, Name = "カード所持枠+5" },
            new Exchange { Id = 11, GroupId = 2, CostType = "medal", CostCount = 300, GiveType = "card", GiveId = 9351, GiveCount = 1, LimitCount = 1, Name = "交換所の看板娘" },
            new Exchange { Id = 12, GroupId = 3, CostType = "medal", CostCount = 50, GiveType = "item", GiveId = 301, GiveCount = 1, Name = "蒼き月の珠【小】" },
            new Exchange { Id = 13, GroupId = 3, CostType = "medal", CostCount = 200, GiveType = "item", GiveId = 302, GiveCount = 1, LimitCount = 5, Name = "蒼き月の珠【中】" },
            new Exchange { Id = 21, GroupId = 4, CostType = "item", CostId = TicketItemId, CostCount = 3, GiveType = "item", GiveId = 301, GiveCount = 2, Name = "蒼き月の珠【小】" },
            new Exchange { Id = 22, GroupId = 4, CostType = "item", CostId = TicketItemId, CostCount = 10, GiveType = "card", GiveId = 9352, GiveCount = 1, LimitCount = 1, Name = "交換チケットの一枚" },
            new Exchange { Id = 31, GroupId = 5, CostType = "item", CostId = EventMedalItemId, CostCount = 20, GiveType = "item", GiveId = 302, GiveCount = 1, LimitCount = 3, Name = "蒼き月の珠【中】" },
        };

        // CostType (gem 0, medal 1, item 2, pay 3) and CategoryType (normal 0) as the client's DTOs read them.
        public static int CostTypeValue(string type) { return Array.IndexOf(new[] { "gem", "medal", "item", "pay" }, type); }
    }

    // A player's shop: the birthday, the exchanges made, the gems used and the purchases paid (none: billing answers unpaid).
    public sealed class ShopState
    {
        public string Birthday;                                          // yyyy-MM-dd, null until registered
        public Dictionary<int, int> Exchanged = new Dictionary<int, int>();   // m_exchange_shop_id -> count
        public List<(DateTime date, string type, int paid, int free)> GemUses = new List<(DateTime, string, int, int)>();
        public List<(DateTime date, int gems, int price)> Purchases = new List<(DateTime, int, int)>();
        public int PurchasesStarted;                                     // purchase/android_start calls (the store then refuses)
    }

    public sealed partial class Server
    {
        JsonObject ShopApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "shop/list": return Ok(WithCommon(p, ShopList(p)));
                case "player/regist_birthday": return RegisterBirthday(p, request);
                case "purchase/android_start": return PurchaseStart(p, request);
                case "shop/gem_get_history": return Ok(WithCommon(p, new JsonObject { ["gem_get_history_list"] = GemGetHistory(p) }));
                case "shop/gem_exchange_history": return Ok(WithCommon(p, new JsonObject { ["gem_exchange_history_list"] = GemExchangeHistory(p) }));
                case "exchange/list":
                    var group = Array.Find(Shops.Groups, g => g.Id == request.GetInt("Item1"));
                    return group == null ? null : Ok(WithCommon(p, new JsonObject { ["shop"] = GroupJson(p, group) }));
                case "exchange/finish": return ExchangeFinish(p, request);
            }
            return null;
        }

        // The player's shop as the admin route shows it.
        static JsonObject ShopAdminJson(Player p)
        {
            return new JsonObject
            {
                ["birthday"] = p.Shop.Birthday,
                ["exchanged"] = new JsonObject(p.Shop.Exchanged.Select(x => KeyValuePair.Create(x.Key.ToString(), (JsonNode)x.Value))),
                ["gem_uses"] = p.Shop.GemUses.Count, ["purchases_started"] = p.Shop.PurchasesStarted, ["purchases"] = p.Shop.Purchases.Count,
            };
        }


        JsonObject ShopList(Player p)
        {
            JsonNode Group(string display) { return GroupJson(p, Shops.Groups.First(g => g.Display == display)); }
            JsonObject Medal(string display) { return new JsonObject { ["item_list"] = GroupJson(p, Shops.Groups.First(g => g.Display == display))["item_list"].DeepClone() }; }
            return new JsonObject
            {
                ["shop"] = new JsonObject
                {
                    ["payment_limit"] = new JsonObject { ["item_list"] = new JsonArray(Shops.Packs.Where(k => k.Limited).Select(k => (JsonNode)PackJson(p, k)).ToArray()) },
                    ["payment_gem"] = new JsonObject { ["item_list"] = new JsonArray(Shops.Packs.Where(k => !k.Limited).Select(k => (JsonNode)PackJson(p, k)).ToArray()) },
                    ["exchange_gem"] = new JsonArray(Group("gem")),
                    ["exchange_medal"] = new JsonObject { ["medal_card"] = Medal("medal_card"), ["medal_stone"] = Medal("medal_stone") },
                    ["exchange_item"] = new JsonArray(Group("item")),
                    ["events"] = new JsonArray(Group("event")),
                },
                ["shop_status"] = new JsonObject
                {
                    ["is_regist_birthday"] = p.Shop.Birthday != null,
                    ["monthly_payment_limit"] = Shops.MonthlyLimit,
                    ["monthly_payment"] = p.Shop.Purchases.Where(b => b.date.Year == DateTime.Now.Year && b.date.Month == DateTime.Now.Month).Sum(b => b.price),
                    ["card_count"] = p.Cards.Count,
                },
            };
        }

        static JsonObject PackJson(Player p, Shops.Pack k)
        {
            var detail = new JsonArray(new JsonObject { ["give_type"] = "item", ["give_id"] = Shops.PaidGemItemId, ["give_count"] = k.Gems });
            foreach (var (item, count) in k.Extra) detail.Add(new JsonObject { ["give_type"] = "item", ["give_id"] = item, ["give_count"] = count });
            return new JsonObject
            {
                ["m_payment_id"] = k.PaymentId, ["m_exchange_shop_id"] = 0, ["category_type"] = k.Limited ? 1 : 0,
                ["name"] = k.Name, ["description"] = k.Description, ["image_file_name"] = k.ProductId + ".png",
                ["limit_count"] = k.LimitCount, ["buy_count"] = 0, ["end_date"] = "9999-12-31 23:59:59", ["remaining_seconds"] = -1,
                ["m_price_id"] = k.PriceId, ["price"] = k.Price, ["product_id"] = k.ProductId, ["detail"] = detail,
            };
        }

        // A group as ShopExchangeItemDto reads it, each exchange with what the player has exchanged of it.
        static JsonObject GroupJson(Player p, Shops.Group g)
        {
            var items = new JsonArray();
            foreach (var e in Shops.Exchanges.Where(e => e.GroupId == g.Id))
                items.Add(new JsonObject
                {
                    ["m_exchange_shop_id"] = e.Id, ["category_type"] = 0, ["cost_type"] = Shops.CostTypeValue(e.CostType), ["cost_count"] = e.CostCount,
                    ["cost_id"] = e.CostId, ["image_file_name"] = "", ["limit_count"] = e.LimitCount, ["label_text_limit"] = "", ["label_text_remaining"] = "",
                    ["exchange_count"] = p.Shop.Exchanged.TryGetValue(e.Id, out int n) ? n : 0,
                    ["end_date"] = "9999-12-31 23:59:59", ["remaining_seconds"] = -1,
                    ["give_type"] = e.GiveType, ["give_id"] = e.GiveId, ["give_count"] = e.GiveCount, ["limit_break"] = 0,
                });
            return new JsonObject
            {
                ["m_exchange_shop_group_id"] = g.Id, ["tab_name"] = g.TabName, ["title_comment"] = g.Comment,
                ["limit_end_date"] = DateText(DateTime.Today.AddDays(30)), ["banner_file_name"] = g.Banner ?? "",
                ["cost_item_list"] = new JsonArray(g.Costs.Select(c => (JsonNode)new JsonObject { ["cost_type"] = Shops.CostTypeValue(c.type), ["cost_id"] = c.id }).ToArray()),
                ["item_list"] = items,
            };
        }

        JsonObject RegisterBirthday(Player p, ApiRequest request)
        {
            if (!DateTime.TryParseExact(request.Get("birthday") ?? "", "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var day) || day > DateTime.Today)
                return Error(1200, "生年月日が正しくありません。"); // VCATErrorCode.DataMismatch
            p.Shop.Birthday = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            return Ok(WithCommon(p, new JsonObject()));
        }

        // The start of a purchase: the pack must be one on sale and the birthday registered; nothing is given here
        // (the store stand-in then refuses the payment, so no receipt ever comes back).
        JsonObject PurchaseStart(Player p, ApiRequest request)
        {
            var pack = Array.Find(Shops.Packs, k => k.PriceId == request.GetInt("m_price_id") && k.PaymentId == request.GetInt("m_payment_id"));
            if (pack == null) return Error(1200, "商品が見つかりません。");
            if (p.Shop.Birthday == null) return Error(1200, "生年月日が登録されていません。");
            p.Shop.PurchasesStarted++;
            return Ok(WithCommon(p, new JsonObject()));
        }

        static JsonArray GemGetHistory(Player p)
        {
            // What is left of each purchase: the paid gems held, spent from the oldest purchase on.
            int left = Held(p, Shops.PaidGemItemId);
            var list = new JsonArray();
            foreach (var b in p.Shop.Purchases.AsEnumerable().Reverse())
            {
                int rest = Math.Min(left, b.gems);
                left -= rest;
                list.Insert(0, new JsonObject
                {
                    ["get_date"] = DateText(b.date), ["get_purchase_gem_count"] = b.gems, ["buy_price"] = b.price,
                    ["unit_price"] = b.gems == 0 ? 0 : b.price / b.gems, ["rest_count"] = rest, ["rest_price"] = b.gems == 0 ? 0 : rest * b.price / b.gems,
                });
            }
            return list;
        }

        static JsonArray GemExchangeHistory(Player p)
        {
            return new JsonArray(p.Shop.GemUses.AsEnumerable().Reverse().Select(u => (JsonNode)new JsonObject
            {
                ["exchange_type"] = u.type, ["exchange_purchase_gem_count"] = u.paid, ["exchange_handout_gem_count"] = u.free, ["exchange_date"] = DateText(u.date),
            }).ToArray());
        }

        // The items a cost is paid from, in the order they are spent: gems free first, then paid; "pay" the paid ones alone;
        // "medal" every medal-type item, as the client's ItemManager.medal_count sums them (the discards' medals, the item list's exchange medal).
        static int[] CostItems(Shops.Exchange e)
        {
            switch (e.CostType)
            {
                case "gem": return new[] { Rules.GemItemId, Shops.HandoutGemItemId, Shops.PaidGemItemId };
                case "pay": return new[] { Shops.PaidGemItemId };
                case "medal": return new[] { MedalItemId, Items.MedalId };
                default: return new[] { e.CostId };
            }
        }

        JsonObject ExchangeFinish(Player p, ApiRequest request)
        {
            var e = Array.Find(Shops.Exchanges, x => x.Id == request.GetInt("m_exchange_shop_id"));
            if (e == null) return Error(1200, "交換できる商品が見つかりません。"); // VCATErrorCode.DataMismatch
            int count = request.GetInt("count");
            // The cost the client showed must be the master's, and the player must hold it.
            if (count < 1 || request.Get("cost_type") != e.CostType || request.GetInt("cost_count") != e.CostCount)
                return Error(CostInfoNotMatched, "交換の内容が変わりました。");
            int done = p.Shop.Exchanged.TryGetValue(e.Id, out int n) ? n : 0;
            if (e.LimitCount > 0 && done + count > e.LimitCount) return Error(1200, "交換できる回数を超えています。");
            var from = CostItems(e);
            int cost = e.CostCount * count;
            if (from.Sum(i => Held(p, i)) < cost) return Error(CostInfoNotMatched, "交換に必要なアイテムが足りません。");

            int paid = 0, free = 0, left = cost;
            foreach (var item in from)
            {
                int take = Math.Min(left, Held(p, item));
                if (take > 0) Give(p, item, -take);
                left -= take;
                if (item == Shops.PaidGemItemId) paid += take; else free += take;
            }
            if (e.CostType == "gem" || e.CostType == "pay") p.Shop.GemUses.Add((DateTime.Now, e.Name, paid, free));
            p.Shop.Exchanged[e.Id] = done + count;

            var update = new JsonObject();
            switch (e.GiveType)
            {
                case "item": Give(p, e.GiveId, e.GiveCount * count); break;
                case "card_limit": p.CardLimit += e.GiveCount * count; break;
                case "card":
                    var cards = new JsonArray();
                    for (int i = 0; i < e.GiveCount * count; i++)
                    {
                        var card = new OwnedCard { CardNumber = ++p.LastCardNumber, MCardId = e.GiveId };
                        p.Cards.Add(card);
                        cards.Add(CardJson(card));
                    }
                    update["card_list_update"] = cards;
                    break;
            }
            update["item_list_update"] = ItemList(p);
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = update;
            return Ok(data);
        }
    }

    public sealed partial class MasterDatabase
    {
        // The shop's items (the gems bought and handed out, the exchanges' ticket and event medal) and its exchanges (m_exchange_shop).
        static IEnumerable<(string table, Dictionary<string, object> row)> ShopRows(Player p)
        {
            foreach (var (id, type, name) in new[] { (Shops.PaidGemItemId, "gem_purchase", "有償ジェム"), (Shops.HandoutGemItemId, "gem_handout", "ジェム"),
                (Shops.TicketItemId, "ticket", "交換チケット"), (Shops.EventMedalItemId, "event_medal", "イベントメダル") })
                yield return ("m_item", Row(("m_item_id", id), ("item_category", "others"), ("item_type", type), ("event_type", ""),
                    ("item_name", name), ("description", ""), ("effect", 0), ("link_name", ""), ("link_scheme", "")));
            foreach (var e in Shops.Exchanges)
                yield return ("m_exchange_shop", Row(("m_exchange_shop_id", e.Id), ("m_exchange_shop_group_id", e.GroupId),
                    ("display_type", Shops.Groups.First(g => g.Id == e.GroupId).Display == "event" ? "item" : Shops.Groups.First(g => g.Id == e.GroupId).Display),
                    ("category_type", "normal"), ("condition_type", ""), ("condition_id", 0), ("cost_type", e.CostType), ("cost_count", e.CostCount),
                    ("give_type", e.GiveType), ("give_id", e.GiveId), ("give_count", e.GiveCount), ("name", e.Name), ("description", ""), ("limit_count", e.LimitCount)));
        }
    }
}
