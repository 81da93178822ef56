// Stand-in for the game's API and download server: the answers for MenuTop, Option, UserDetail, TitleList, News.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The titles (m_glory): each gives its bonus once, to the player who holds it.
    public static class Glories
    {
        public sealed class Glory
        {
            public int Id;
            public string DisplayType;   // MGlory.DisplayType name: main, events
            public string Name;
            public int GiveItemId, GiveCount;
            public string Condition;
        }

        public static readonly Glory[] All =
        {
            new Glory { Id = 1, DisplayType = "main", Name = "新米マネージャー", GiveItemId = Rules.GemItemId, GiveCount = 30, Condition = "チュートリアルを終える" },
            new Glory { Id = 2, DisplayType = "main", Name = "カード収集家", GiveItemId = Rules.LoginBonusItemId, GiveCount = 100, Condition = "カードを3枚集める" },
            new Glory { Id = 3, DisplayType = "events", Name = "イベントの星", GiveItemId = Rules.GemItemId, GiveCount = 50, Condition = "イベントで100ポイント集める" },
            new Glory { Id = 4, DisplayType = "main", Name = "ベテラン", GiveItemId = Rules.GemItemId, GiveCount = 100, Condition = "ランク10になる" },
        };

        public static Glory Find(int id) { return All.FirstOrDefault(g => g.Id == id); }
    }

    public sealed partial class Server
    {
        JsonObject MenuApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                // The menu's badges: a new friend or request (Server.Friends.cs), a title whose bonus is not taken yet.
                case "menu/list":
                    var menu = WithCommon(p, new JsonObject());
                    menu["menu_status"] = new JsonObject { ["is_friend_notice"] = FriendNotice(p), ["is_glory_notice"] = GloryNotice(p) };
                    return Ok(menu);
                case "user/detail": return Ok(UserDetail(p));
                case "glory/list": return Ok(GloryList(p));
                case "glory/set": return GlorySet(p, request.GetInt("Item1"), request.GetInt("Item2"));
                case "glory/get_bonus": return GloryGetBonus(p, request.GetInt("Item1"));
            }
            return null;
        }

        // Home's and the menu's badge: a title held whose bonus is waiting.
        static bool GloryNotice(Player p) { return p.Glories.Any(id => !p.GloryBonusesTaken.Contains(id)); }

        // Home's title popups: the titles held that Home has not shown yet, shown once.
        static JsonArray NewGlories(Player p)
        {
            return new JsonArray(p.Glories.Where(id => p.GloriesShown.Add(id)).Select(id => (JsonNode)id).ToArray());
        }

        JsonObject UserDetail(Player p)
        {
            // The favourite deck's first card leads (FavoriteDeckEdit sets it).
            int leader = p.Decks.Of("favorite").Select(d => d.Members[0]).FirstOrDefault();
            var card = p.Cards.FirstOrDefault(c => c.CardNumber == leader);
            var data = WithCommon(p, new JsonObject());
            data["user_detail"] = new JsonObject
            {
                ["friend_code"] = FriendCode(p),
                ["nickname"] = p.Nickname ?? "",
                ["first_name"] = p.FirstName ?? "",
                ["last_name"] = p.LastName ?? "",
                ["rank"] = p.Rank,
                ["set_glory_list"] = new JsonArray(p.SetGlories[0], p.SetGlories[1]),
                ["birthday"] = p.Shop.Birthday ?? "0000-00-00",   // the shop's birthday registration (Server.Shop.cs)
                ["leader_card"] = card == null ? null : CardJson(card),
            };
            return data;
        }

        JsonObject GloryList(Player p)
        {
            JsonArray Held(string type)
            {
                return new JsonArray(p.Glories.Where(id => Glories.Find(id)?.DisplayType == type)
                    .Select(id => (JsonNode)new JsonObject { ["m_glory_id"] = id, ["bonus_get_flag"] = p.GloryBonusesTaken.Contains(id) }).ToArray());
            }
            var data = WithCommon(p, new JsonObject());
            data["have_glory"] = new JsonObject { ["main"] = Held("main"), ["events"] = Held("events") };
            data["set_glory_list"] = new JsonArray(p.SetGlories[0], p.SetGlories[1]);
            return data;
        }

        // The main and sub titles shown: each one held, or 0 for none.
        JsonObject GlorySet(Player p, int main, int sub)
        {
            if (main != 0 && !p.Glories.Contains(main) || sub != 0 && !p.Glories.Contains(sub))
                return Error(1200, "所持していない称号です。");   // VCATErrorCode.DataMismatch
            p.SetGlories[0] = main;
            p.SetGlories[1] = sub;
            return Ok(WithCommon(p, new JsonObject()));
        }

        JsonObject GloryGetBonus(Player p, int id)
        {
            var glory = Glories.Find(id);
            if (glory == null || !p.Glories.Contains(id) || !p.GloryBonusesTaken.Add(id))
                return Error(1200, "この称号の報酬は受け取れません。");   // VCATErrorCode.DataMismatch
            Give(p, glory.GiveItemId, glory.GiveCount);
            var data = WithCommon(p, new JsonObject());
            data["get_glory_bonus_list"] = new JsonArray(new JsonObject { ["give_type"] = GiveItem, ["give_id"] = glory.GiveItemId, ["give_count"] = glory.GiveCount });
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }
    }

    public sealed partial class MasterDatabase
    {
        static IEnumerable<(string table, Dictionary<string, object> row)> MenuRows(Player p)
        {
            foreach (var g in Glories.All)
                yield return ("m_glory", Row(("m_glory_id", g.Id), ("display_type", g.DisplayType), ("name", g.Name), ("give_type", "item"),
                    ("give_id", g.GiveItemId), ("give_count", g.GiveCount), ("priority", g.Id), ("condition_description", g.Condition)));
        }
    }
}
