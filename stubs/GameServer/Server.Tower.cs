// Stand-in for the game's API and download server: the answers for the tower and revival events (TowerEventTop, its ranking, RevivalList).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The tower event and the revival event this server holds.
    public static class Towers
    {
        public const int FesId = 10;              // the tower event (m_fes, fes_type tower)
        public const int ExchangeItemId = 952;    // the tower's exchange item (its top's item counter)
        public const int BonusItemId = 951;       // what the tower levels and the revival point bonuses give
        public const int AreaId = 9251;           // the tower's area (m_area); a level's stage and battle take the ids 9251 on, one a level
        public sealed class Level { public int Id; public string Name; public string StageType; public int ClearCount; public int DropCount; public int BattleId => AreaId + Id - 1001; }
        public static readonly Level[] Levels =
        {
            new Level { Id = 1001, Name = "1階", StageType = "light", ClearCount = 10, DropCount = 1 },
            new Level { Id = 1002, Name = "2階", StageType = "light", ClearCount = 20, DropCount = 1 },
            new Level { Id = 1003, Name = "3階", StageType = "middle", ClearCount = 30, DropCount = 2 },
            new Level { Id = 1004, Name = "4階", StageType = "advanced", ClearCount = 40, DropCount = 2 },
            new Level { Id = 1005, Name = "5階", StageType = "heavy", ClearCount = 50, DropCount = 3 },
        };

        public const int RevivalId = 10;          // m_revival_fes_id
        public const int RevivalOriginalFesId = 11;   // the event it brings back (m_fes, an ordinary event)
        public const int RevivalTicketItemId = 950;   // its cost
        public const int RevivalCost = 1;
        public const int RevivalPlayHours = 72;
        public sealed class PointBonus { public int Id; public int NeedPoint; public int Count; }
        public static readonly PointBonus[] RevivalBonuses =
        {
            new PointBonus { Id = 101, NeedPoint = 100, Count = 5 },
            new PointBonus { Id = 102, NeedPoint = 500, Count = 10 },
            new PointBonus { Id = 103, NeedPoint = 1000, Count = 20 },
        };
        public const int RevivalAreaId = 9261;       // the revival's area, its stage and its battle (one id for the three)
        public const int RevivalBattlePoint = 120;   // the revival points its battle's win gives
        public static readonly DateTime RevivalOriginalStart = new DateTime(DateTime.Now.Year - 1, 4, 1, 15, 0, 0);
    }

    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject TowerApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "fes/top": return request.GetInt("Item1") == Towers.FesId ? Ok(TowerTop(p)) : null;
                case "fes/levelranking": return request.GetInt("Item1") == Towers.FesId ? Ok(TowerRanking(p, request.GetInt("Item2"))) : null;
                case "fes/bonus": return request.GetInt("Item1") == Towers.FesId ? Ok(FesBonus(p, false)) : null;
                case "revivalfes/list": return Ok(RevivalList(p, request.GetInt("display_year")));
                case "revivalfes/overview": return request.GetInt("m_revival_fes_id") == Towers.RevivalId ? Ok(RevivalOverview(p)) : null;
                case "revivalfes/play": return RevivalPlay(p, request);
                case "revivalfes/top": return request.GetInt("Item1") == Towers.RevivalId ? Ok(RevivalTop(p)) : null;
                case "revivalfes/bonus": return request.GetInt("Item1") == Towers.RevivalId ? Ok(FesBonus(p, true)) : null;
            }
            return null;
        }

        // The admin route's "tower" fields: the cleared level, the revival event's points, the battle deck's main squad (card numbers).
        static void SetTower(Player p, JsonObject tower)
        {
            if (tower["clear_level"] != null) p.TowerClearLevel = Math.Clamp((int)tower["clear_level"], 0, Towers.Levels.Length);
            if (tower["revival_points"] != null) p.RevivalPoints = (int)tower["revival_points"];
            if (tower["battle_deck"] is JsonArray deck)
                p.Decks.Of("battle", 1).First(d => d.MainSub == "main").Members = deck.Select(n => (int)n).Concat(new int[Decks.Size]).Take(Decks.Size).ToArray();
        }

        static JsonObject TowerAdminJson(Player p)
        {
            return new JsonObject
            {
                ["clear_level"] = p.TowerClearLevel, ["revival_points"] = p.RevivalPoints, ["revival_opened"] = p.RevivalOpened,
                ["tower_bonus_levels"] = p.TowerBonusLevels, ["revival_bonuses"] = new JsonArray(p.RevivalBonusesTaken.Select(id => (JsonNode)id).ToArray()),
            };
        }

        // Home's banner to the tower event, and the revival events' button (no id: it opens the revival list).
        static JsonObject TowerBannerJson() { return new JsonObject { ["banner_file_name"] = "fes/" + Towers.FesId + "/banner.png", ["url_scheme"] = "LinkType=scene&name=TowerEventTop&id=" + Towers.FesId }; }
        static JsonObject RevivalButtonJson() { return new JsonObject { ["is_active"] = true, ["is_playable"] = true, ["is_campaign_term"] = false, ["m_revival_fes_id"] = 0 }; }

        // The client's GiveType.item and PopupBody.PopupType.bonus, read as numbers.
        const int PopupBonus = 7;   // GiveItem (1): Server.Quest.cs

        static JsonObject Bonus(int type, int id, int count) { return new JsonObject { ["give_type"] = type, ["give_id"] = id, ["give_count"] = count }; }

        // The main squad's POWER, TECH and SPEED at level 1 with what the training board added.
        static int TotalParam(Player p)
        {
            var main = p.Decks.Of("battle", 1).First(d => d.MainSub == "main");
            return p.Cards.Where(c => main.Members.Contains(c.CardNumber)).Sum(c => (Cards.Find(c.MCardId)?.MinParams.Sum() ?? 0) + c.AddParams.Sum());
        }

        JsonObject TowerTop(Player p)
        {
            int clear = p.TowerClearLevel;
            var levels = new JsonArray();
            foreach (var (l, i) in Towers.Levels.Select((l, i) => (l, i + 1)))
                levels.Add(new JsonObject
                {
                    ["m_fes_tower_level_id"] = l.Id, ["name"] = l.Name, ["stage_type"] = l.StageType,
                    ["is_clear"] = i <= clear, ["is_release"] = i <= clear + 1,
                    ["url_scheme"] = "LinkType=scene&name=TowerEventBattleDeckSelect&id=" + l.BattleId,
                    ["unrelease_message"] = i > 1 ? Towers.Levels[i - 2].Name + "をクリアすると挑戦できます。" : "",
                    ["clear_bonus_list"] = new JsonArray(Bonus(GiveItem, Towers.BonusItemId, l.ClearCount)),
                    ["drop_bonus_list"] = new JsonArray(Bonus(GiveItem, Towers.ExchangeItemId, l.DropCount)),
                });
            // The levels cleared since the last visit give their clear bonuses, shown once in a bonus popup.
            var popups = new JsonArray();
            if (clear > p.TowerBonusLevels)
            {
                var newly = Towers.Levels.Skip(p.TowerBonusLevels).Take(clear - p.TowerBonusLevels).ToList();
                foreach (var l in newly) Give(p, Towers.BonusItemId, l.ClearCount);
                popups.Add(new JsonObject
                {
                    ["popup_type"] = PopupBonus, ["title"] = "クリアボーナス", ["sub_title"] = newly.Last().Name + "をクリアしました！",
                    ["contents"] = "", ["bonus_list"] = new JsonArray(newly.Select(l => (JsonNode)Bonus(GiveItem, Towers.BonusItemId, l.ClearCount)).ToArray()),
                });
                p.TowerBonusLevels = clear;
            }
            var data = WithCommon(p, new JsonObject());
            data["fes_info"] = new JsonObject
            {
                ["m_fes_id"] = Towers.FesId, ["play_end_date"] = DateText(DateTime.Now.Date.AddDays(7)), ["help_image_list"] = new JsonArray(),
                ["special_button_info"] = new JsonObject
                {
                    ["button_text"] = "交換所", ["url_scheme"] = "", ["m_item_id"] = Towers.ExchangeItemId,
                    ["have_count_list"] = new JsonArray(), ["m_item_id_list"] = new JsonArray(Towers.ExchangeItemId),
                },
            };
            data["fes_status"] = new JsonObject { ["fes_rank"] = 0, ["fes_point"] = 0 };
            data["popup_list"] = popups;
            data["banner_list"] = new JsonArray();
            data["tower_status"] = new JsonObject { ["tower_level"] = Math.Min(clear + 1, Towers.Levels.Length), ["level_rank"] = clear > 0 ? 1 : 0, ["clear_level"] = clear, ["is_display_clear_effect"] = false };
            data["tower_list"] = new JsonArray(new JsonObject { ["level_list"] = levels });
            data["detail_player_list"] = new JsonArray(SelfTowerJson(p));
            data["tower_comment_list"] = new JsonArray();
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return data;
        }

        // The player on the tower (TowerEventPlayerData): alone there, first on it once a level is cleared.
        static JsonObject SelfTowerJson(Player p)
        {
            var leader = p.Cards.FirstOrDefault();
            return new JsonObject
            {
                ["dlap_uid"] = p.Id, ["nickname"] = p.Nickname ?? "", ["rank"] = p.Rank, ["set_glory_list"] = new JsonArray(),
                ["leader_card"] = leader == null ? null : CardJson(leader),
                ["progress"] = p.TowerClearLevel * 100 / Towers.Levels.Length, ["tower_level"] = Math.Min(p.TowerClearLevel + 1, Towers.Levels.Length),
                ["clear_level"] = p.TowerClearLevel, ["list_comment"] = "", ["bottom_comment"] = p.Nickname ?? "",
                ["display_type"] = "self", ["crown_type"] = p.TowerClearLevel > 0 ? "top" : "none",
            };
        }

        // The players who cleared a level (0: the player's highest), with their battle decks.
        JsonObject TowerRanking(Player p, int level)
        {
            if (level == 0) level = p.TowerClearLevel;
            var list = new JsonArray();
            if (level > 0 && p.TowerClearLevel >= level)
                list.Add(new JsonObject
                {
                    ["dlap_uid"] = p.Id, ["level_rank"] = 1, ["total_param"] = TotalParam(p), ["rank"] = p.Rank, ["is_self"] = true, ["nickname"] = p.Nickname ?? "",
                    ["deck"] = new JsonArray(p.Decks.Of("battle").Where(d => d.Number == 1).Select(d => (JsonNode)new JsonObject
                    {
                        ["deck_category"] = (int)Category.battle, ["deck_number"] = d.Number,
                        ["main_sub"] = Array.IndexOf(Decks.Squads, d.MainSub), ["card_list"] = new JsonArray(d.Members.Where(n => n != 0).Select(n => DeckCard(p, n)).ToArray()),
                    }).ToArray()),
                });
            var data = WithCommon(p, new JsonObject());
            data["max_level"] = Towers.Levels.Length;
            data["tower_status"] = new JsonObject { ["level_rank"] = p.TowerClearLevel > 0 ? 1 : 0, ["tower_level"] = Math.Min(p.TowerClearLevel + 1, Towers.Levels.Length), ["clear_level"] = p.TowerClearLevel };
            data["level_rank_list"] = list;
            return data;
        }

        // The point bonuses (the revival event's from its points, taking those reached), its ranking and the player's standing.
        JsonObject FesBonus(Player p, bool revival)
        {
            var points = new JsonArray();
            if (revival)
            {
                foreach (var b in Towers.RevivalBonuses.Where(b => b.NeedPoint <= p.RevivalPoints && !p.RevivalBonusesTaken.Contains(b.Id)))
                {
                    Give(p, Towers.BonusItemId, b.Count);
                    p.RevivalBonusesTaken.Add(b.Id);
                }
                foreach (var b in Towers.RevivalBonuses)
                    points.Add(new JsonObject { ["m_revival_fes_point_bonus_id"] = b.Id, ["need_point"] = b.NeedPoint, ["get_flag"] = p.RevivalBonusesTaken.Contains(b.Id), ["isLast"] = b == Towers.RevivalBonuses.Last() });
            }
            int point = revival ? p.RevivalPoints : 0;
            var self = new JsonObject { ["dlap_uid"] = p.Id, ["nickname"] = p.Nickname ?? "", ["rank"] = p.Rank, ["fes_rank"] = point > 0 ? 1 : 0, ["fes_point"] = point };
            var data = WithCommon(p, new JsonObject());
            data["fes_bonus_lists"] = new JsonObject { ["point_bonus_list"] = points, ["ranking_bonus_list"] = new JsonArray() };
            data["fes_ranking"] = new JsonObject
            {
                ["pager"] = new JsonObject { ["current"] = 1, ["has_prev"] = false, ["has_next"] = false },
                ["fes_rank_list"] = point > 0 ? new JsonArray(self.DeepClone()) : new JsonArray(),
            };
            data["fes_status"] = self;
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return data;
        }

        // The revival events of a year (0: the latest year that has one).
        JsonObject RevivalList(Player p, int year)
        {
            int only = Towers.RevivalOriginalStart.Year;
            if (year == 0) year = only;
            var list = new JsonArray();
            if (year == only)
                list.Add(new JsonObject
                {
                    ["m_revival_fes_id"] = Towers.RevivalId, ["original_m_fes_id"] = Towers.RevivalOriginalFesId,
                    ["is_new"] = !p.RevivalOpened, ["is_clear"] = false,
                    ["appeal_bonus_list"] = new JsonArray(Towers.RevivalBonuses.Select(b => (JsonNode)new JsonObject
                    {
                        ["give_type"] = GiveItem, ["give_id"] = Towers.BonusItemId, ["give_count"] = b.Count,
                        ["get_count"] = p.RevivalBonusesTaken.Contains(b.Id) ? 1 : 0, ["max_count"] = 1,
                    }).ToArray()),
                });
            var data = WithCommon(p, new JsonObject());
            data["revival_list_info"] = new JsonObject
            {
                ["display_year"] = year, ["display_year_list"] = new JsonArray(only), ["display_item_id_list"] = new JsonArray(Towers.RevivalTicketItemId),
            };
            data["revival_fes_campaign"] = new JsonObject { ["is_campaign_term"] = false };
            data["banner_list"] = new JsonArray();
            data["popup_list"] = new JsonArray();
            data["revival_fes_list"] = list;
            return data;
        }

        JsonObject RevivalOverview(Player p)
        {
            var data = WithCommon(p, new JsonObject());
            data["revival_fes_overview"] = new JsonObject
            {
                ["m_revival_fes_id"] = Towers.RevivalId, ["original_m_fes_id"] = Towers.RevivalOriginalFesId,
                ["name"] = "春のお茶会（復刻）", ["story_line"] = "あの春のお茶会がもう一度。", ["is_previous"] = 0, ["is_open_prologue"] = false,
            };
            data["appeal_card_id_list"] = new JsonArray();
            data["specify_card_list"] = new JsonArray();
            data["revival_fes_status"] = new JsonObject { ["is_clear"] = false };
            // The confirm popup that opens it for its cost, only while it is not open (the overview then shows the ordinary event's buttons).
            if (!p.RevivalOpened) data["play_popup_info"] = new JsonObject
            {
                ["playable_hour"] = Towers.RevivalPlayHours, ["is_campaign_term"] = false,
                ["play_cost_info"] = new JsonObject
                {
                    ["cost_type"] = "item", ["cost_id"] = Towers.RevivalTicketItemId, ["cost_count"] = Towers.RevivalCost,
                    ["url_scheme"] = "", ["button_text"] = "ショップへ",
                },
            };
            return data;
        }

        // Opening the revival event takes its cost, once; without it the server refuses as the client's own check does.
        JsonObject RevivalPlay(Player p, ApiRequest request)
        {
            if (request.GetInt("m_revival_fes_id") != Towers.RevivalId) return null;
            if (!p.RevivalOpened)
            {
                if (Held(p, Towers.RevivalTicketItemId) < Towers.RevivalCost)
                    return Error(CostInfoNotMatched, "アイテムが足りません。");
                Give(p, Towers.RevivalTicketItemId, -Towers.RevivalCost);
            }
            p.RevivalOpened = true;
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }

        JsonObject RevivalTop(Player p)
        {
            var data = WithCommon(p, new JsonObject());
            data["revival_fes_info"] = new JsonObject
            {
                ["m_revival_fes_id"] = Towers.RevivalId, ["play_end_date"] = DateText(DateTime.Now.AddHours(Towers.RevivalPlayHours)), ["help_image_list"] = new JsonArray(),
            };
            // The next point bonus (the last once all are reached).
            var next = Towers.RevivalBonuses.FirstOrDefault(b => b.NeedPoint > p.RevivalPoints) ?? Towers.RevivalBonuses.Last();
            data["revival_fes_status"] = new JsonObject
            {
                ["fes_rank"] = 0, ["fes_point"] = p.RevivalPoints,
                ["next_bonus"] = new JsonObject { ["less_point"] = Math.Max(0, next.NeedPoint - p.RevivalPoints), ["m_revival_fes_point_bonus_id"] = next.Id },
            };
            // Its battle, open once the revival is opened.
            if (p.RevivalOpened)
                data["revival_fes_status"]["active_battle"] = new JsonObject
                {
                    ["m_battle_id"] = Towers.RevivalAreaId, ["limit_end_date"] = DateText(DateTime.Now.AddHours(Towers.RevivalPlayHours)), ["is_active_effect"] = false, ["label_text"] = "",
                };
            data["popup_list"] = new JsonArray();
            data["banner_list"] = new JsonArray();
            return data;
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read: the two events, the revival and its point bonuses, the tower's level bonuses and the items they name.
        static IEnumerable<(string table, Dictionary<string, object> row)> TowerRows(Player p)
        {
            var today = DateTime.Now.Date;
            yield return ("m_fes", Row(("m_fes_id", Towers.FesId), ("m_chara_id", 1), ("fes_type", "tower"), ("name", "星の塔"), ("appeal_m_card_id_list", ""),
                ("story_line", ""), ("prologue_flag", 0), ("start_date", Server.DateText(today.AddDays(-1))), ("play_start_date", Server.DateText(today.AddDays(-1))),
                ("play_end_date", Server.DateText(today.AddDays(7))), ("end_date", Server.DateText(today.AddDays(8))), ("isRevival", 0)));
            var s = Towers.RevivalOriginalStart;
            yield return ("m_fes", Row(("m_fes_id", Towers.RevivalOriginalFesId), ("m_chara_id", 2), ("fes_type", "exchange"), ("name", "春のお茶会"), ("appeal_m_card_id_list", ""),
                ("story_line", "あの春のお茶会がもう一度。"), ("prologue_flag", 0), ("start_date", Server.DateText(s)), ("play_start_date", Server.DateText(s)),
                ("play_end_date", Server.DateText(s.AddDays(10))), ("end_date", Server.DateText(s.AddDays(11))), ("isRevival", 1)));
            yield return ("m_revival_fes", Row(("m_revival_fes_id", Towers.RevivalId), ("original_m_fes_id", Towers.RevivalOriginalFesId), ("appeal_m_card_id_list", ""),
                ("name", "春のお茶会（復刻）"), ("story_line", "あの春のお茶会がもう一度。"), ("cost_type", "item"), ("cost_id", Towers.RevivalTicketItemId),
                ("cost_count", Towers.RevivalCost), ("play_limit_hour", Towers.RevivalPlayHours), ("start_date", Server.DateText(today.AddDays(-30))), ("end_date", Server.DateText(today.AddDays(30)))));
            foreach (var b in Towers.RevivalBonuses)
                yield return ("m_revival_fes_point_bonus", Row(("fes_point_bonus_id", b.Id), ("m_revival_fes_point_bonus_id", b.Id), ("m_fes_id", Towers.RevivalOriginalFesId),
                    ("m_revival_fes_id", Towers.RevivalId), ("need_point", b.NeedPoint), ("loop_flag", 0), ("bonus_finish_flag", 0), ("give_type", "item"),
                    ("give_id", Towers.BonusItemId), ("give_count", b.Count), ("new_flag", 0), ("IsLast", b == Towers.RevivalBonuses.Last() ? 1 : 0)));
            foreach (var l in Towers.Levels)
                yield return ("m_fes_tower_level_bonus", Row(("m_fes_tower_level_bonus_id", l.Id), ("m_fes_tower_level_id", l.Id), ("receive_comment", l.Name + "クリア"),
                    ("start_date", Server.DateText(today.AddDays(-1))), ("end_date", Server.DateText(today.AddDays(8))), ("give_type", "item"), ("give_id", Towers.BonusItemId),
                    ("give_count", l.ClearCount), ("new_flag", 0), ("IsLast", 0)));
            // The revival's battle, its stage and its area (the original event's, brought back).
            yield return ("m_area", Row(("m_area_id", Towers.RevivalAreaId), ("m_fes_id", Towers.RevivalOriginalFesId), ("m_revival_fes_id", Towers.RevivalId), ("area_category", "events"),
                ("weekly_type", 0), ("area_name", "春のお茶会（復刻）"), ("max_none_bonus_battle_count", 0), ("bonus_battle_appear_rate", 0), ("wave_encount_battle_rate", 0),
                ("start_date", Server.DateText(today.AddDays(-30))), ("end_date", Server.DateText(today.AddDays(30)))));
            yield return ("m_area_stage", Row(("m_area_stage_id", Towers.RevivalAreaId), ("m_area_id", Towers.RevivalAreaId), ("stage_type", "normal"), ("stage_name", "お茶会の客"),
                ("release_rank", 1), ("condition_description", ""), ("stamina_cost", 1), ("icon_file_name", "")));
            yield return ("m_battle", Row(("m_battle_id", Towers.RevivalAreaId), ("m_area_stage_id", Towers.RevivalAreaId), ("battle_name", "お茶会の客"), ("background_file_name", ""),
                ("m_card_id", 2001), ("display_limit_break_flag", 0), ("comment", ""), ("battle_type", "middle"), ("intimacy_exp", 0), ("bonus_battle_point_rate", 0),
                ("play_limit_minutes", 0), ("appeal_m_item_id_list", ""), ("start_date", Server.DateText(today.AddDays(-30))), ("end_date", Server.DateText(today.AddDays(30)))));
            // A level's battle: the chain m_battle -> m_area_stage -> m_area that UrlSchemeController follows to the tower's deck select.
            yield return ("m_area", Row(("m_area_id", Towers.AreaId), ("m_fes_id", Towers.FesId), ("m_revival_fes_id", 0), ("area_category", "events"), ("weekly_type", 0),
                ("area_name", "星の塔"), ("max_none_bonus_battle_count", 0), ("bonus_battle_appear_rate", 0), ("wave_encount_battle_rate", 0),
                ("start_date", Server.DateText(today.AddDays(-1))), ("end_date", Server.DateText(today.AddDays(8)))));
            foreach (var l in Towers.Levels)
            {
                yield return ("m_area_stage", Row(("m_area_stage_id", l.BattleId), ("m_area_id", Towers.AreaId), ("stage_type", "normal"), ("stage_name", l.Name),
                    ("release_rank", 1), ("condition_description", ""), ("stamina_cost", 1), ("icon_file_name", "")));
                yield return ("m_battle", Row(("m_battle_id", l.BattleId), ("m_area_stage_id", l.BattleId), ("battle_name", l.Name), ("background_file_name", ""),
                    ("m_card_id", 0), ("display_limit_break_flag", 0), ("comment", ""), ("battle_type", l.StageType == "light" ? "light" : l.StageType == "middle" ? "middle" : l.StageType == "advanced" ? "strong" : "strongest"),
                    ("intimacy_exp", 0), ("bonus_battle_point_rate", 0), ("play_limit_minutes", 0), ("appeal_m_item_id_list", ""),
                    ("start_date", Server.DateText(today.AddDays(-1))), ("end_date", Server.DateText(today.AddDays(8)))));
            }
            foreach (var (id, name, type) in new[] { (Towers.RevivalTicketItemId, "復刻チケット", "revival_play"), (Towers.BonusItemId, "星のかけら", "ticket"), (Towers.ExchangeItemId, "塔のメダル", "event_medal") })
                yield return ("m_item", Row(("m_item_id", id), ("item_category", "others"), ("item_type", type), ("event_type", ""),
                    ("item_name", name), ("description", ""), ("effect", 0), ("link_name", ""), ("link_scheme", "")));
        }
    }
}
