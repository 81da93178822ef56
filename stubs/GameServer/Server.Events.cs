// Stand-in for the game's API and download server: the answers for the running event (EventTop, EventOverview, EventRanking).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The one running event: its id, its days, its point and ranking bonuses, its area and encounter battle.
    public static class Fes
    {
        public const int Id = 1;
        public const string Name = "春の祭典";
        public const string StoryLine = "春の祭典が始まった。クエストとバトルでポイントを集めよう。";
        public static readonly DateTime Start = DateTime.Today.AddDays(-1);
        public static readonly DateTime End = DateTime.Today.AddDays(8);
        public const int AreaId = 901, StageId = 901, BattleId = 901;
        // The encounter battle opens this many points into the event; before that EventTop has no battle button.
        public const int BattleOpenPoint = 100;
        public const int BattleHours = 2;
        public static readonly int[] AppealCards = { 1001, 2001 };
        // m_fes_point_bonus: id, need_point, m_item_id, count.
        public static readonly (int id, int need, int item, int count)[] PointBonuses =
        {
            (901, 100, 2, 50), (902, 500, 2, 100), (903, 1000, 2, 300),
        };
        // m_fes_ranking_bonus: id, rank_min, rank_max, m_item_id, count, the points the rank band needs.
        public static readonly (int id, int min, int max, int item, int count, int hurdle)[] RankingBonuses =
        {
            (901, 1, 1, 2, 1000, 0), (902, 2, 10, 2, 500, 0), (903, 11, 100, 2, 100, 0),
        };
        public static string Banner => "LinkType=scene&name=EventTop&id=" + Id;
    }

    public sealed partial class Server
    {
        // Each player's event points (the admin route sets them for a test).
        readonly Dictionary<Player, int> _fesPoints = new Dictionary<Player, int>();

        int FesPoint(Player p) { lock (_fesPoints) return _fesPoints.TryGetValue(p, out int point) ? point : 0; }

        // The players whose encounter battle is over (fought or retired): EventTop no longer offers it.
        readonly HashSet<Player> _fesBattlesDone = new HashSet<Player>();

        internal void EndFesBattle(Player p) { lock (_fesBattlesDone) _fesBattlesDone.Add(p); }

        bool FesBattleDone(Player p) { lock (_fesBattlesDone) return _fesBattlesDone.Contains(p); }

        internal void SetFesPoint(Player p, int point) { lock (_fesPoints) _fesPoints[p] = point; }

        // The point bonuses reached on the way from one point count to another: each one's items given, listed as a result reads them.
        JsonArray ReachFesPointBonuses(Player p, int before, int after)
        {
            var list = new JsonArray();
            foreach (var b in Fes.PointBonuses.Where(b => before < b.need && b.need <= after))
            {
                Give(p, b.item, b.count);
                list.Add(new JsonObject { ["fes_point_bonus_id"] = b.id, ["need_point"] = b.need, ["get_flag"] = true, ["isLast"] = b.id == Fes.PointBonuses.Last().id });
            }
            return list;
        }

        // 1 + the players with more points; 0 (unranked) without points.
        int FesRank(Player p)
        {
            int point = FesPoint(p);
            if (point <= 0) return 0;
            lock (_fesPoints) return 1 + _fesPoints.Values.Count(v => v > point);
        }

        // Home's banners: the running event's.
        JsonArray EventBanners()
        {
            if (DateTime.Now < Fes.Start || DateTime.Now > Fes.End) return new JsonArray();
            return new JsonArray(new JsonObject { ["banner_file_name"] = "/fes/" + Fes.Id + "/banner.png", ["url_scheme"] = Fes.Banner });
        }

        // The call's answer, or null when it is not one of this area's.
        JsonObject EventApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "fes/top": return request.GetInt("Item1") == Fes.Id ? Ok(FesTop(p)) : null;   // another event's (Server.Tower.cs)
                case "fes/overview": return request.GetInt("m_fes_id") == Fes.Id ? Ok(FesOverview()) : null;   // another event's (Server.Tower.cs)
                case "fes/bonus": return request.GetInt("Item1") == Fes.Id ? Ok(FesBonus(p)) : null;   // another event's (Server.Tower.cs)
                case "fes/ranking": return Ok(new JsonObject { ["fes_ranking"] = FesRanking(request.GetInt("Item2", 1)) });
            }
            return null;
        }

        JsonObject FesTop(Player p)
        {
            int point = FesPoint(p);
            var next = Fes.PointBonuses.FirstOrDefault(b => b.need > point);
            if (next.id == 0) next = Fes.PointBonuses.Last();
            var status = new JsonObject
            {
                ["fes_rank"] = FesRank(p),
                ["fes_point"] = point,
                ["next_bonus"] = new JsonObject { ["less_point"] = Math.Max(0, next.need - point), ["fes_point_bonus_id"] = next.id },
            };
            // The encounter battle, once the player has the points it needs.
            if (point >= Fes.BattleOpenPoint && !FesBattleDone(p))
                status["active_battle"] = new JsonObject
                {
                    ["m_battle_id"] = Fes.BattleId, ["limit_end_date"] = DateText(DateTime.Now.AddHours(Fes.BattleHours)),
                    ["is_active_effect"] = false, ["label_text"] = "",
                };
            return WithCommon(p, new JsonObject
            {
                ["fes_info"] = new JsonObject
                {
                    ["m_fes_id"] = Fes.Id, ["play_end_date"] = DateText(Fes.End),
                    ["help_image_list"] = new JsonArray("fes/" + Fes.Id + "/help_01.png"),
                },
                ["fes_status"] = status,
                ["popup_list"] = new JsonArray(),
                ["banner_list"] = new JsonArray(),
            });
        }

        JsonObject FesOverview()
        {
            return new JsonObject
            {
                ["fes_overview"] = new JsonObject
                {
                    ["m_fes_id"] = Fes.Id, ["name"] = Fes.Name, ["story_line"] = Fes.StoryLine,
                    ["play_start_date"] = DateText(Fes.Start), ["play_end_date"] = DateText(Fes.End),
                    ["is_previous"] = DateTime.Now > Fes.End ? 1 : 0, ["is_open_prologue"] = false,
                    ["m_revival_fes_id"] = 0, ["original_m_fes_id"] = 0,
                },
                ["appeal_card_id_list"] = new JsonArray(Fes.AppealCards.Select(id => (JsonNode)id).ToArray()),
                ["specify_card_list"] = new JsonArray(Fes.AppealCards.Select(id => (JsonNode)new JsonObject { ["m_card_id"] = id, ["specify_icon_type"] = "none" }).ToArray()),
            };
        }

        JsonObject FesBonus(Player p)
        {
            int point = FesPoint(p);
            return WithCommon(p, new JsonObject
            {
                ["fes_bonus_lists"] = new JsonObject
                {
                    ["point_bonus_list"] = new JsonArray(Fes.PointBonuses.Select(b => (JsonNode)new JsonObject
                    {
                        ["fes_point_bonus_id"] = b.id, ["need_point"] = b.need, ["get_flag"] = point >= b.need, ["isLast"] = b.id == Fes.PointBonuses.Last().id,
                    }).ToArray()),
                    ["ranking_bonus_list"] = new JsonArray(Fes.RankingBonuses.Select(b => (JsonNode)new JsonObject
                    {
                        ["rank_min"] = b.min, ["rank_max"] = b.max, ["m_fes_ranking_bonus_id_list"] = new JsonArray(b.id), ["hurdle_point"] = b.hurdle,
                    }).ToArray()),
                },
                ["fes_ranking"] = FesRanking(1),
                ["fes_status"] = FesRankUser(p),
            });
        }

        const int FesRankingPageSize = 20;

        // The players with points, most first, a page at a time.
        JsonObject FesRanking(int page)
        {
            List<Player> ranked;
            lock (_fesPoints) ranked = _fesPoints.Where(e => e.Value > 0).OrderByDescending(e => e.Value).ThenBy(e => e.Key.Id).Select(e => e.Key).ToList();
            page = Math.Max(1, page);
            return new JsonObject
            {
                ["pager"] = new JsonObject { ["current"] = page, ["has_prev"] = page > 1, ["has_next"] = ranked.Count > page * FesRankingPageSize },
                ["fes_rank_list"] = new JsonArray(ranked.Skip((page - 1) * FesRankingPageSize).Take(FesRankingPageSize).Select(r => (JsonNode)FesRankUser(r)).ToArray()),
            };
        }

        JsonObject FesRankUser(Player p)
        {
            return new JsonObject
            {
                ["dlap_uid"] = p.Id, ["nickname"] = p.Nickname ?? "", ["rank"] = p.Rank,
                ["fes_rank"] = FesRank(p), ["fes_point"] = FesPoint(p),
                // No titles set; the leader card is the first card held.
                ["set_glory_list"] = new JsonArray(0, 0),
                ["leader_card"] = p.Cards.Count > 0 ? CardJson(p.Cards[0]) : null,
            };
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> EventRows(Player p)
        {
            yield return ("m_fes", Row(("m_fes_id", Fes.Id), ("m_chara_id", 1), ("fes_type", "exchange"), ("name", Fes.Name),
                ("appeal_m_card_id_list", string.Join(",", Fes.AppealCards)), ("story_line", Fes.StoryLine), ("prologue_flag", 0),
                ("start_date", Server.DateText(Fes.Start)), ("play_start_date", Server.DateText(Fes.Start)),
                ("play_end_date", Server.DateText(Fes.End)), ("end_date", Server.DateText(Fes.End)), ("isRevival", 0)));
            // FesPointBonus's id setters (m_fes_point_bonus_id, fes_point_bonus_id, m_revival_fes_point_bonus_id) all write one id, in column order:
            // each holds the bonus's id, so the last (the revival id column) does not leave it 0.
            foreach (var b in Fes.PointBonuses)
                yield return ("m_fes_point_bonus", Row(("m_fes_point_bonus_id", b.id), ("m_fes_id", Fes.Id), ("need_point", b.need), ("loop_flag", 0),
                    ("give_type", "item"), ("give_id", b.item), ("give_count", b.count), ("new_flag", 0), ("IsLast", b.id == Fes.PointBonuses.Last().id ? 1 : 0),
                    ("fes_point_bonus_id", b.id), ("m_revival_fes_point_bonus_id", b.id), ("m_revival_fes_id", 0), ("bonus_finish_flag", 0)));
            foreach (var b in Fes.RankingBonuses)
                yield return ("m_fes_ranking_bonus", Row(("m_fes_ranking_bonus_id", b.id), ("m_fes_id", Fes.Id), ("rank_min", b.min), ("rank_max", b.max),
                    ("give_type", "item"), ("give_id", b.item), ("give_count", b.count), ("new_flag", 0), ("IsLast", b.id == Fes.RankingBonuses.Last().id ? 1 : 0)));
            // The event's area, its stage and its encounter battle.
            yield return ("m_area", Row(("m_area_id", Fes.AreaId), ("m_fes_id", Fes.Id), ("m_revival_fes_id", 0), ("area_category", "events"), ("weekly_type", 0),
                ("area_name", Fes.Name), ("max_none_bonus_battle_count", 0), ("bonus_battle_appear_rate", 0), ("wave_encount_battle_rate", 0),
                ("start_date", Server.DateText(Fes.Start)), ("end_date", Server.DateText(Fes.End))));
            yield return ("m_area_stage", Row(("m_area_stage_id", Fes.StageId), ("m_area_id", Fes.AreaId), ("stage_type", "normal"), ("stage_name", Fes.Name),
                ("release_rank", 1), ("condition_description", ""), ("stamina_cost", 1), ("icon_file_name", "")));
            yield return ("m_battle", Row(("m_battle_id", Fes.BattleId), ("m_area_stage_id", Fes.StageId), ("battle_name", Fes.Name + "の挑戦者"),
                ("background_file_name", ""), ("m_card_id", Fes.AppealCards[0]), ("display_limit_break_flag", 0), ("comment", ""), ("battle_type", "middle"),
                ("intimacy_exp", 0), ("bonus_battle_point_rate", 100), ("play_limit_minutes", Fes.BattleHours * 60), ("appeal_m_item_id_list", ""),
                ("start_date", Server.DateText(Fes.Start)), ("end_date", Server.DateText(Fes.End))));
        }
    }
}
