// Stand-in for the game's API and download server: the answers for ItemList, PresentList, PresentHistory, campaign codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // A present waiting in the player's box (or received, with its date): an item or a card.
    public sealed class Present
    {
        public int StockNumber;
        public int GiveType;        // the client's GiveType, read as a number: item 1, card 2
        public int GiveId;          // m_item_id or m_card_id
        public int Count = 1;
        public string Description = "";
        public DateTime Start = DateTime.Now;
        public DateTime End = DateTime.Now.AddDays(Items.PresentDays);
        public DateTime? Received;
    }

    // This area's items (321-349: the growth area holds 301, 302 and 311), the presents' rules and the campaign codes.
    public static class Items
    {
        public const int GiveItem = 1, GiveCard = 2;
        public const int PresentDays = 30;          // how long a present waits in the box
        public const int LpPotionId = 331;          // an LP recovery item (ItemType.ap): its effect is a percentage of the LP max
        public const int BpDrinkId = 332;           // a BP recovery item (ItemType.bp): its effect is BP
        public const int MedalId = 321;             // an exchange medal (others tab: to the shop's medal exchange)
        public const int InvitationId = 341;        // a gacha invitation: its link (m_item.link_scheme) goes through UrlSchemeController to the gacha
        public const int LighthouseKeyId = 342;     // an activation item: opens a locked quest stage (item/activate)

        // m_item_id, category, type, name, description, effect, the link's button text and scheme.
        public static readonly (int id, string category, string type, string name, string description, int effect, string linkName, string linkScheme)[] All =
        {
            (LpPotionId, "recovery", "ap", "LP回復薬", "LPを全回復する", 100, "", ""),
            (BpDrinkId, "recovery", "bp", "BP回復ドリンク(大)", "BPを2回復する", 2, "", ""),
            (MedalId, "others", "medal", "交換メダル", "ショップで交換に使う", 0, "", ""),
            (InvitationId, "others", "none", "ガチャ招待状", "ガチャ画面へ案内する", 0, "ガチャを見る", "LinkType=scene&name=GachaTop"),
            (LighthouseKeyId, "others", "key", "灯台の鍵", "灯台の上へのステージを開く", 0, "", ""),
        };

        public static bool Mine(int id) { return All.Any(i => i.id == id); }

        // The quests locked until an item opens them: m_quest_id to the item and how many it takes (QuestStageSelectController.ShowItemConsumePopup).
        public static readonly Dictionary<int, (int item, int cost)> ActivateLocks = new Dictionary<int, (int, int)> { [202] = (LighthouseKeyId, 2) };

        public static bool ActivateLocked(Player p, int questId) { return ActivateLocks.ContainsKey(questId) && !p.ActivatedQuests.Contains(questId); }

        // A quest stage's lock from the player's state (area/list's quest_list): not playable, its item and the condition whose button
        // opens the item popup; once opened, a plain stage.
        public static JsonObject WithActivateLock(this JsonObject place, Player p, Quests.Quest q)
        {
            if (!ActivateLocked(p, q.Id)) return place;
            var (item, cost) = ActivateLocks[q.Id];
            place["is_playable"] = false;
            place["activate_item_info"] = new JsonObject { ["is_active"] = false, ["m_item_id"] = item, ["limit_type"] = "none" };
            place["condition_info"] = new JsonArray(new JsonObject
            {
                ["is_clear"] = false, ["condition_description"] = $"「{All.First(i => i.id == item).name}」を{cost}個使うと開きます", ["button_text"] = "鍵を使う",
                ["url_scheme"] = "", ["m_exchange_shop_group_id"] = 0,
                ["activate_popup_info"] = new JsonObject { ["m_item_id"] = item, ["cost_count"] = cost, ["target_id"] = q.Id },
            });
            return place;
        }

        // The campaign codes: each given once a player, its presents put into the box.
        public static readonly Dictionary<string, (int giveType, int giveId, int count)[]> Codes = new Dictionary<string, (int, int, int)[]>
        {
            ["SPRING2026"] = new[] { (GiveItem, Rules.GemItemId, 100), (GiveItem, LpPotionId, 1) },
            ["WELCOMECARD"] = new[] { (GiveCard, 4003, 1) },
        };
    }

    public sealed partial class Server
    {
        JsonObject ItemApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "stock/list": return Ok(WithCommon(p, new JsonObject { ["stock_list"] = StockList(p, false) }));
                case "stock/history": return Ok(WithCommon(p, new JsonObject { ["history_list"] = StockList(p, true) }));
                case "stock/receive": return StockReceive(p, request);
                case "codecampaign/input": return CodeCampaign(p, request);
                case "item/consume" when Items.Mine(request.GetInt("m_item_id")): return RecoveryItemConsume(p, request);
                case "item/activate" when Items.ActivateLocks.ContainsKey(request.GetInt("target_id")): return ItemActivate(p, request);
            }
            return null;
        }

        // The presents in the box (not yet received and not expired), or those received, newest first.
        static JsonArray StockList(Player p, bool history)
        {
            var now = DateTime.Now;
            var list = history
                ? p.Presents.Where(s => s.Received != null).OrderByDescending(s => s.Received).ThenByDescending(s => s.StockNumber)
                : p.Presents.Where(s => s.Received == null && s.End > now).OrderBy(s => s.StockNumber);
            return new JsonArray(list.Select(s => (JsonNode)StockJson(s, now)).ToArray());
        }

        static JsonObject StockJson(Present s, DateTime now)
        {
            return new JsonObject
            {
                ["stock_number"] = s.StockNumber, ["give_type"] = s.GiveType, ["give_id"] = s.GiveId, ["give_level"] = 1,
                ["give_count"] = s.Count, ["description"] = s.Description,
                ["start_date"] = DateText(s.Start), ["end_date"] = DateText(s.End),
                ["remaining_seconds"] = (long)Math.Max(0, (s.End - now).TotalSeconds),
                ["receive_date"] = s.Received == null ? null : DateText(s.Received.Value),
            };
        }

        // Home's badge: the presents waiting.
        internal static int StockReceivable(Player p) { var now = DateTime.Now; return p.Presents.Count(s => s.Received == null && s.End > now); }

        // Puts a present into the player's box.
        static void GivePresent(Player p, int giveType, int giveId, int count, string description)
        {
            p.Presents.Add(new Present { StockNumber = p.Presents.Count + 1, GiveType = giveType, GiveId = giveId, Count = count, Description = description });
        }

        // Receives the presents named in stock_number_list (a JSON array), in order: an item always, a card while the card box
        // has room for it; one not in the box (received, expired, unknown) or a card over the box's limit stays, and is_received is false.
        JsonObject StockReceive(Player p, ApiRequest request)
        {
            var numbers = new List<int>();
            try { numbers = (JsonNode.Parse(request.Get("stock_number_list") ?? "[]") as JsonArray ?? new JsonArray()).Select(n => (int)n).ToList(); }
            catch (Exception) { return Error(1200, "受け取るプレゼントが読めません。"); } // VCATErrorCode.DataMismatch
            var now = DateTime.Now;
            var received = new JsonArray();
            bool all = numbers.Count > 0;
            int cardsBefore = p.Cards.Count;
            foreach (int number in numbers.Distinct())
            {
                var s = p.Presents.FirstOrDefault(x => x.StockNumber == number && x.Received == null && x.End > now);
                if (s == null || s.GiveType == Items.GiveCard && p.Cards.Count + s.Count > p.CardLimit) { all = false; continue; }
                if (s.GiveType == Items.GiveCard)
                    for (int i = 0; i < s.Count; i++) p.Cards.Add(new OwnedCard { CardNumber = ++p.LastCardNumber, MCardId = s.GiveId });
                else Give(p, s.GiveId, s.Count);
                s.Received = now;
                received.Add(StockJson(s, now));
            }
            var data = WithCommon(p, new JsonObject { ["received_list"] = received, ["is_received"] = all });
            data["player_update"] = new JsonObject
            {
                ["item_list_update"] = ItemList(p),
                ["card_list_update"] = new JsonArray(p.Cards.Skip(cardsBefore).Select(c => (JsonNode)CardJson(c)).ToArray()),
            };
            return Ok(data);
        }

        // The codes of a campaign, as the URL scheme hands them on: each good code not yet used puts its presents into the box;
        // an unknown or used one refuses the call.
        JsonObject CodeCampaign(Player p, ApiRequest request)
        {
            List<string> codes;
            try { codes = (JsonNode.Parse(request.Get("serial_code_list") ?? "[]") as JsonArray ?? new JsonArray()).Select(n => ((string)n ?? "").Trim()).ToList(); }
            catch (Exception) { codes = new List<string>(); }
            if (codes.Count == 0 || codes.Any(c => !Items.Codes.ContainsKey(c.ToUpperInvariant()) || p.UsedCodes.Contains(c.ToUpperInvariant())))
                return Error(1200, "無効なコードです。"); // VCATErrorCode.DataMismatch: the client's own connection alert
            foreach (var code in codes.Select(c => c.ToUpperInvariant()).Distinct())
            {
                p.UsedCodes.Add(code);
                foreach (var (giveType, giveId, count) in Items.Codes[code]) GivePresent(p, giveType, giveId, count, "キャンペーンコード " + code);
            }
            return Ok(WithCommon(p, new JsonObject()));
        }

        // This area's recovery items: the LP one by a percentage of the LP max, the BP one by its effect; refused when full.
        JsonObject RecoveryItemConsume(Player p, ApiRequest request)
        {
            int id = request.GetInt("m_item_id"), count = request.GetInt("use_count", 1);
            var item = Items.All.First(i => i.id == id);
            if (count < 1 || Held(p, id) < count) return Error(1200, "アイテムが足りません。");
            if (item.type == "ap")
            {
                if (p.Lp >= Rules.MaxLp) return Error(3101, "LPは満タンです。"); // AppErrorCode.AlreadyLpMax
                p.Lp += Rules.MaxLp * item.effect / 100 * count;
            }
            else if (item.type == "bp")
            {
                if (p.Sp >= Rules.MaxSp) return Error(Battles.AlreadySpMax, "BPは満タンです。");
                p.Sp += item.effect * count;
            }
            else return Error(1200, "使えないアイテムです。");
            Give(p, id, -count);
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }

        // A locked quest opened with its item (ItemActivateHelper: m_item_id, count, target_id the quest): the items taken, the quest kept
        // open; quest_open carries the area's quests (GetActivatedStage refreshes them all). Too few items are refused.
        JsonObject ItemActivate(Player p, ApiRequest request)
        {
            int questId = request.GetInt("target_id"), id = request.GetInt("m_item_id"), count = request.GetInt("count");
            var (item, cost) = Items.ActivateLocks[questId];
            if (id != item || count != cost || !Items.ActivateLocked(p, questId)) return Error(1200, "このステージは開けません。"); // VCATErrorCode.DataMismatch
            if (Held(p, id) < cost) return Error(1200, "アイテムが足りません。");
            Give(p, id, -cost);
            p.ActivatedQuests.Add(questId);
            var q = Quests.Find(questId);
            var data = WithCommon(p, new JsonObject
            {
                ["quest_open"] = new JsonObject
                {
                    ["m_quest_id"] = questId,
                    ["quest_list"] = new JsonArray(Quests.All.Where(x => x.AreaId == q.AreaId).Select(x => (JsonNode)QuestPlaceJson(p, x)).ToArray()),
                },
            });
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }

        // The admin route's presents: [{"give_type":1,"give_id":2,"count":100}, {"give_type":2,"give_id":4003}], put into the box.
        static void SetPresents(Player p, JsonArray presents)
        {
            foreach (var s in presents)
                GivePresent(p, (int?)s["give_type"] ?? Items.GiveItem, (int)s["give_id"], (int?)s["count"] ?? 1, (string)s["description"] ?? "運営からのプレゼント");
        }

        // The box as the admin route shows it: waiting and received presents.
        static JsonObject StockAdminJson(Player p)
        {
            return new JsonObject { ["receivable"] = StockReceivable(p), ["received"] = p.Presents.Count(s => s.Received != null), ["codes"] = new JsonArray(p.UsedCodes.Select(c => (JsonNode)c).ToArray()) };
        }
    }

    public sealed partial class MasterDatabase
    {
        static IEnumerable<(string table, Dictionary<string, object> row)> ItemRows(Player p)
        {
            foreach (var i in Items.All)
                yield return ("m_item", Row(("m_item_id", i.id), ("item_category", i.category), ("item_type", i.type), ("event_type", "main"),
                    ("item_name", i.name), ("description", i.description), ("effect", i.effect), ("link_name", i.linkName), ("link_scheme", i.linkScheme)));
        }
    }
}
