// Stand-in for the game's API and download server: the answers for the battles (cooperator and deck select, BattlePlay and its result).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The battles this server runs, their enemies, the helpers other players lend, and the skills a squad can bring.
    public static class Battles
    {
        public sealed class Battle
        {
            public int Id;            // m_battle_id (and its m_battle_enemy_id)
            public int AreaId;        // m_area_id: a main area of its own, one stage holding the battle
            public string Name;
            public string Color;      // the enemy's CardType name; the battle deck of that tab fights it
            public int EnemyCardId;
            public int Hurdle;        // the squads' parameters (with the helper's) needed to win
            public int Point;         // battle points a win gives
            public int Exp;           // player experience a win gives
            public int IntimacyExp = 5;   // bond a win gives each character of the first squad
            public int RewardItemId;  // an item a win gives, once
            public int BonusRate;     // percent of wins that end in the bonus tap round (m_area.bonus_battle_appear_rate)
            public int TowerLevel;    // the tower's level it stands on (Server.Tower.cs), 0 for none: a win clears it
            public bool FesPoint;     // the running event's battle: its points are event points
            public bool RevivalPoint; // the revival event's battle: its points are the revival's
        }

        public static readonly Battle[] All =
        {
            new Battle { Id = 911, AreaId = 911, Name = "放課後の決闘", Color = "red", EnemyCardId = 2001, Hurdle = 600, Point = 120, Exp = 30, RewardItemId = BpItemId, BonusRate = 0 },
        };

        // The helpers offered while no other player is past the tutorial (dlap_uid, nickname, rank, m_card_id, card level).
        public static readonly (int uid, string name, int rank, int cardId, int level)[] Helpers =
        {
            (90001, "ミナト", 12, 9101, 20), (90002, "ユイ", 8, 9102, 10),
        };

        // A link skill: its characters together in one squad. A deck skill: so many cards of one character in a squad.
        public const int LinkSkillId = 901, DeckSkillId = 901;
        public static readonly int[] LinkSkillCharas = { 1, 2 };
        public const int DeckSkillChara = 4, DeckSkillCount = 2;

        public const int HelperCount = 10;      // the most helpers battle/cooperator offers
        public const int BpItemId = 850;        // a BP recovery drink: one BP
        public const int Cost = 1;              // BP a battle (a squad) costs
        // Content error codes the client knows (AbstractApi.AppErrorCode): BP already full, a cost that does not match what is held.
        public const int AlreadySpMax = 3102, CostInfoNotMatched = 3601;

        public static Battle Find(int id) { return Array.Find(All, b => b.Id == id) ?? TowerBattle(id) ?? FesBattle(id) ?? RevivalBattle(id); }

        // The revival event's battle (its master rows in Server.Tower.cs): a win's points are the revival's points.
        static Battle RevivalBattle(int id)
        {
            return id != Towers.RevivalAreaId ? null : new Battle { Id = id, AreaId = Towers.RevivalAreaId, Name = "お茶会の客", Color = "red", EnemyCardId = 2001,
                Hurdle = 500, Point = Towers.RevivalBattlePoint, Exp = 20, RevivalPoint = true };
        }

        // The running event's encounter battle (its master rows in Server.Events.cs): a win's points are the player's event points.
        static Battle FesBattle(int id)
        {
            return id != Fes.BattleId ? null : new Battle { Id = id, AreaId = Fes.AreaId, Name = Fes.Name + "の挑戦者", Color = "red", EnemyCardId = Fes.AppealCards[0],
                Hurdle = 500, Point = 150, Exp = 20, FesPoint = true };
        }

        // A tower level's battle (its master rows in Server.Tower.cs): the enemy grows with the level; no reward item.
        static Battle TowerBattle(int id)
        {
            int level = Array.FindIndex(Towers.Levels, l => l.BattleId == id) + 1;
            return level == 0 ? null : new Battle { Id = id, AreaId = Towers.AreaId, Name = Towers.Levels[level - 1].Name, Color = "red", EnemyCardId = 2001,
                Hurdle = 200 * level, Point = 50 * level, Exp = 10 * level, TowerLevel = level };
        }
    }

    public sealed partial class Server
    {
        // A player's battle under way: its id, helper, squads used and whether the squads beat the enemy.
        sealed class BattleState { public int BattleId, HelperUid, Squads; public bool Clear; public HashSet<int> Rewarded = new HashSet<int>(); }
        static readonly ConditionalWeakTable<Player, BattleState> _battles = new ConditionalWeakTable<Player, BattleState>();

        // The call's answer, or null when it is not one of this area's.
        JsonObject BattleApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "battle/cooperator": return BattleCooperator(p, request);
                case "battle/info": return BattleInfo(p, request);
                case "battle/play": return BattlePlay(p, request);
                case "battle/finish": return BattleFinish(p, request);
                case "battle/retire":
                    _battles.Remove(p);
                    // The event's encounter battle retired from its deck select (its id in an unnamed holder) is over.
                    if (request.GetInt("Item1") == Fes.BattleId) EndFesBattle(p);
                    return Ok(WithCommon(p, new JsonObject()));
                // The area list with the battles' areas, until the quest screens answer it (QuestApi is asked first).
                case "item/consume" when request.GetInt("m_item_id") == Battles.BpItemId: return BpRecover(p, request);
            }
            return null;
        }

        // CardType's names in the order of its values (from 1), as the client reads a colour in a number.
        static readonly string[] Colors = { "red", "green", "blue" };

        static JsonObject EnemyJson(Battles.Battle b)
        {
            return new JsonObject
            {
                ["m_battle_enemy_id"] = b.Id, ["enemy_name"] = b.Name, ["image_file_name"] = "", ["m_card_id"] = b.EnemyCardId,
                ["color"] = Array.IndexOf(Colors, b.Color) + 1, ["hardle"] = b.Hurdle, ["progress"] = 0, ["enemy_level"] = "1",
            };
        }

        static OwnedCard HelperCard((int uid, string name, int rank, int cardId, int level) h)
        {
            return new OwnedCard { CardNumber = 1, MCardId = h.cardId, Level = h.level, New = false };
        }

        // The helpers: the other players past the tutorial with their leader card (Server.Friends.cs), friends first, then the latest
        // to log in; the fixed helpers only when there are none.
        List<(int uid, string name, int rank, OwnedCard card, Player player)> Helpers(Player p)
        {
            List<(int uid, string name, int rank, OwnedCard card, Player player)> others;
            lock (FriendLock)
                others = _players.All().Where(o => o != p && !o.IsTutorial && Leader(o) != null)
                    .OrderByDescending(o => p.Friends.ContainsKey(o.Id)).ThenByDescending(LastLogin)
                    .Select(o => (o.Id, o.Nickname ?? "", o.Rank, Leader(o), o)).ToList();
            return others.Count > 0 ? others : Battles.Helpers.Select(h => (h.uid, h.name, h.rank, HelperCard(h), (Player)null)).ToList();
        }

        // A card's POWER + TECH + SPEED at its level (linear from level 1 to the rarity's max), with what its board gave.
        static int CardParam(OwnedCard c)
        {
            var m = Cards.Find(c.MCardId);
            if (m == null) return 0;
            int max = Cards.Rarities.First(r => r.rare == m.Rare).maxLevel;
            return Enumerable.Range(0, 3).Sum(i => m.MinParams[i] + (m.MaxParams[i] - m.MinParams[i]) * (c.Level - 1) / Math.Max(1, max - 1)) + c.AddParams.Sum();
        }

        // The squads (main, sub1, sub2) of the battle deck on the enemy's colour tab.
        static List<Decks.Deck> Squads(Player p, Battles.Battle b)
        {
            int number = Array.IndexOf(Colors, b.Color) + 1;
            return p.Decks.Of("battle", number).OrderBy(d => Array.IndexOf(Decks.Squads, d.MainSub)).ToList();
        }

        static List<OwnedCard> Members(Player p, Decks.Deck d) { return d.Members.Select(n => p.Cards.FirstOrDefault(c => c.CardNumber == n)).Where(c => c != null).ToList(); }

        static JsonArray SquadSkills(Player p, Decks.Deck d, bool link)
        {
            var charas = Members(p, d).Select(c => Cards.Find(c.MCardId)?.CharaId ?? 0).ToList();
            bool on = link ? Battles.LinkSkillCharas.All(charas.Contains) : charas.Count(ch => ch == Battles.DeckSkillChara) >= Battles.DeckSkillCount;
            return on ? new JsonArray(link ? Battles.LinkSkillId : Battles.DeckSkillId) : new JsonArray();
        }

        JsonObject BattleCooperator(Player p, ApiRequest request)
        {
            var b = Battles.Find(request.GetInt("m_battle_id"));
            if (b == null) return Error(1300, "バトルがありません。");
            var list = new JsonArray();
            foreach (var h in Helpers(p).Take(Battles.HelperCount))
                list.Add(new JsonObject
                {
                    ["dlap_uid"] = h.uid, ["is_friend"] = p.Friends.ContainsKey(h.uid), ["name"] = h.name, ["rank"] = h.rank,
                    ["point"] = 10, ["total_param"] = CardParam(h.card), ["card"] = CardJson(h.card),
                    // The main and sub titles the player set (a fixed helper has none).
                    ["set_glory_list"] = h.player == null ? new JsonArray(0, 0) : new JsonArray(h.player.SetGlories[0], h.player.SetGlories[1]),
                });
            return Ok(WithCommon(p, new JsonObject { ["cooperator"] = list, ["enemy"] = EnemyJson(b) }));
        }

        JsonObject BattleInfo(Player p, ApiRequest request)
        {
            var b = Battles.Find(request.GetInt("m_battle_id"));
            if (b == null) return Error(1300, "バトルがありません。");
            var helper = Helpers(p).FirstOrDefault(h => h.uid == request.GetInt("cooperator_id"));
            var squads = Squads(p, b);
            var deck = new JsonArray();
            foreach (var d in squads)
                deck.Add(new JsonObject
                {
                    ["deck_category"] = 3, ["deck_number"] = d.Number, ["main_sub"] = Array.IndexOf(Decks.Squads, d.MainSub),
                    ["card_list"] = new JsonArray(d.Members.Select(n => p.Cards.FirstOrDefault(c => c.CardNumber == n)).Select(c => c == null ? null : (JsonNode)DeckCardJson(p, c)).ToArray()),
                });
            int helperParam = helper.card == null ? 0 : CardParam(helper.card);
            // A tower level's battle: its level and whether it is cleared (any leader; no bonus challenges).
            var tower = b.TowerLevel == 0 ? null : new JsonObject
            {
                ["leader_chara_id"] = 0, ["is_level_clear"] = b.TowerLevel <= p.TowerClearLevel, ["tower_level"] = b.TowerLevel,
                ["challenge_count"] = 0, ["max_challenge_count"] = 0,
            };
            return Ok(WithCommon(p, new JsonObject
            {
                ["tower_battle_info"] = tower,
                ["enemy"] = EnemyJson(b),
                ["battle_info"] = new JsonObject { ["stamina_m_item_id"] = 0, ["stamina_cost"] = Battles.Cost, ["display_cost_list"] = new JsonArray() },
                ["deck"] = deck,
                ["cooperator_card"] = helper.card == null ? null : CardJson(helper.card),
                ["battle_deck_info"] = new JsonObject
                {
                    // Each squad's parameters with the helper's, as the deck select's gauge compares them with the hurdle.
                    ["param_list"] = new JsonArray(squads.Select(d => (JsonNode)(Members(p, d).Sum(CardParam) + helperParam)).ToArray()),
                    ["link_skill_id_list"] = new JsonArray(squads.Select(d => (JsonNode)SquadSkills(p, d, true)).ToArray()),
                    ["deck_skill_id_list"] = new JsonArray(squads.Select(d => (JsonNode)SquadSkills(p, d, false)).ToArray()),
                },
            }));
        }

        JsonObject BattlePlay(Player p, ApiRequest request)
        {
            var b = Battles.Find(request.GetInt("m_battle_id"));
            if (b == null) return Error(1300, "バトルがありません。");
            int count = Math.Max(1, request.GetInt("use_deck_count", 1));
            // The deck select checks BP first (its recovery dialog); a call that still comes short is refused.
            if (p.Sp < count * Battles.Cost) return Error(Battles.CostInfoNotMatched, "BPが足りません。");
            p.Sp -= count * Battles.Cost;
            int helperUid = request.GetInt("cooperator_id");
            var helper = Helpers(p).FirstOrDefault(h => h.uid == helperUid);
            int helperParam = helper.card == null ? 0 : CardParam(helper.card);
            // The squads fight in turn; the battle is won when one of them, with the helper, reaches the hurdle.
            bool clear = Squads(p, b).Take(count).Any(d => Members(p, d).Sum(CardParam) + helperParam >= b.Hurdle);
            var state = _battles.GetOrCreateValue(p);
            state.BattleId = b.Id; state.HelperUid = helperUid; state.Squads = count; state.Clear = clear;
            bool bonus = clear && Random.Shared.Next(100) < b.BonusRate;
            return Ok(WithCommon(p, new JsonObject { ["is_clear"] = clear, ["last_bonus"] = bonus }));
        }

        // A battle's stage as area/list lists it (Server.Quest.cs): a main area of its own whose stage shows its battle first.
        static JsonObject BattleStageJson(Battles.Battle b)
        {
            return new JsonObject
            {
                ["m_area_stage_id"] = b.AreaId, ["m_area_id"] = b.AreaId, ["remaining_seconds"] = -1, ["is_enable"] = true, ["is_clear"] = false, ["enemy_level"] = 1,
                ["stamina_cost"] = Battles.Cost, ["quest_list"] = new JsonArray(new JsonObject { ["m_quest_id"] = b.AreaId, ["cleared_mission"] = new JsonArray(), ["display_item_list"] = new JsonArray() }), ["label_list"] = new JsonArray(), ["display_cost_list"] = new JsonArray(),
                ["battle_list"] = new JsonArray(new JsonObject { ["m_battle_id"] = b.Id, ["display_item_list"] = new JsonArray(), ["select_flag"] = true }),
            };
        }

        // An event's stage as area/list lists it among the events (the running event's, the revival's): its battle and its quests.
        static JsonObject FesBattleStageJson(int stageId = Fes.StageId, int areaId = Fes.AreaId, int battleId = Fes.BattleId, bool revival = false, JsonNode[] quests = null)
        {
            return new JsonObject
            {
                ["m_area_stage_id"] = stageId, ["m_area_id"] = areaId, ["is_enable"] = true, ["is_clear"] = false, ["enemy_level"] = 1, ["is_revival"] = revival,
                // The seconds left to play it (the running event's end; -1: no limit).
                ["remaining_seconds"] = revival ? -1 : (int)(Fes.End - DateTime.Now).TotalSeconds,
                ["stamina_cost"] = Battles.Cost, ["quest_list"] = new JsonArray(quests ?? new JsonNode[0]), ["label_list"] = new JsonArray(), ["display_cost_list"] = new JsonArray(),
                // The stage select opens on its first quest where it has one.
                ["battle_list"] = new JsonArray(new JsonObject { ["m_battle_id"] = battleId, ["display_item_list"] = new JsonArray(), ["select_flag"] = quests == null || quests.Length == 0 }),
            };
        }

        // The BP drink: each one used gives back one BP, up to the most BP.
        JsonObject BpRecover(Player p, ApiRequest request)
        {
            int count = Math.Max(1, request.GetInt("use_count", 1));
            if (p.Sp >= Rules.MaxSp) return Error(Battles.AlreadySpMax, "BPは満タンです。");
            if (Held(p, Battles.BpItemId) < count) return Error(Battles.CostInfoNotMatched, "アイテムが足りません。");
            Give(p, Battles.BpItemId, -count);
            p.Sp = Math.Min(Rules.MaxSp, p.Sp + count);
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }

        JsonObject BattleFinish(Player p, ApiRequest request)
        {
            var b = Battles.Find(request.GetInt("m_battle_id"));
            if (b == null || !_battles.TryGetValue(p, out var state) || state.BattleId != b.Id) return Error(1300, "バトルがありません。");
            state.BattleId = 0;
            // The bonus tap's score (Score: 0 Bad .. 5 Perfect_; -1 without the bonus round) adds a tenth of the points a grade.
            int score = Math.Max(0, request.GetInt("score", -1));
            int bonus = state.Clear ? b.Point * score / 10 : 0;
            var drops = new JsonArray();
            var intimacies = new JsonArray();
            JsonArray bonuses = null;
            if (b.FesPoint) EndFesBattle(p);   // the encounter is fought once
            if (state.Clear)
            {
                (p.Rank, p.Exp) = AddRankExp(p.Rank, p.Exp, b.Exp);
                foreach (var chara in Members(p, Squads(p, b).First()).Select(c => Cards.Find(c.MCardId).CharaId).Distinct())
                    intimacies.Add(AddIntimacy(p, chara, b.IntimacyExp));
                // The tower's next level cleared (its clear bonus comes with the tower top's next answer).
                if (b.TowerLevel == p.TowerClearLevel + 1) p.TowerClearLevel = b.TowerLevel;
                if (b.FesPoint) { bonuses = ReachFesPointBonuses(p, FesPoint(p), FesPoint(p) + b.Point + bonus); SetFesPoint(p, FesPoint(p) + b.Point + bonus); }
                if (b.RevivalPoint) p.RevivalPoints += b.Point + bonus;
                if (b.RewardItemId > 0 && state.Rewarded.Add(b.Id))
                {
                    bool first = Held(p, b.RewardItemId) == 0;
                    Give(p, b.RewardItemId, 1);
                    drops.Add(new JsonObject { ["give_type"] = GiveItem,
                         ["give_id"] = b.RewardItemId, ["give_count"] = 1, ["new_flag"] = first });
                }
            }
            var helper = Helpers(p).FirstOrDefault(h => h.uid == state.HelperUid);
            var data = new JsonObject
            {
                ["battle_result"] = state.Clear,
                ["battle_bonus_info"] = new JsonObject
                {
                    // The event's battle counts event points (battleBonusInfo.IsFes), the others battle points.
                    [b.FesPoint || b.RevivalPoint ? "fes_point" : "point"] = new JsonObject { ["battle_point"] = state.Clear ? b.Point : 0, ["bonus_battle_point"] = bonus, ["specific_card_point"] = 0, ["item_bonus_point"] = 0 },
                    ["drop_list"] = drops,
                },
                ["intimacy_list"] = intimacies,
                ["get_fes_point_bonus_list"] = bonuses,
                ["item_list"] = ItemList(p),
            };
            // The helper for BattleResult's friend request: another player as the friend lists show it, while the two have no tie yet.
            if (helper.player != null) { lock (FriendLock) if (!Tied(p, helper.player)) data["cooperator"] = UserJson(p, helper.player); }
            else if (helper.uid != 0)
                data["cooperator"] = new JsonObject { ["dlap_uid"] = helper.uid, ["nickname"] = helper.name, ["rank"] = helper.rank, ["set_glory_list"] = new JsonArray() };
            return Ok(WithCommon(p, data));
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read: each battle with its area, stage and enemy, the skills, the BP drink,
        // and the battle lines of every character.
        static IEnumerable<(string table, Dictionary<string, object> row)> BattleRows(Player p)
        {
            foreach (var b in Battles.All)
            {
                yield return ("m_area", Row(("m_area_id", b.AreaId), ("m_fes_id", 0), ("m_revival_fes_id", 0), ("area_category", "main"), ("weekly_type", 0),
                    ("area_name", b.Name), ("bonus_battle_appear_rate", b.BonusRate), ("start_date", "2000-01-01 00:00:00"), ("end_date", "2099-12-31 23:59:59")));
                yield return ("m_area_stage", Row(("m_area_stage_id", b.AreaId), ("m_area_id", b.AreaId), ("stage_type", "easy"), ("stage_name", b.Name),
                    ("release_rank", 1), ("condition_description", ""), ("stamina_cost", Battles.Cost), ("icon_file_name", "")));
                // The stage's quest beside its battle (the stage select needs one).
                yield return ("m_quest", Row(("m_quest_id", b.AreaId), ("quest_name", b.Name + "への道"), ("slim_quest_name", b.Name + "への道"), ("background_file_name", "battle_" + b.Id + ".png"),
                    ("display_limit_break_flag", 0), ("card_comment", ""), ("m_card_id", b.EnemyCardId), ("m_area_stage_id", b.AreaId), ("m_quest_building_id", 0), ("appeal_m_item_id_list", "")));
                yield return ("m_battle", Row(("m_battle_id", b.Id), ("m_area_stage_id", b.AreaId), ("battle_name", b.Name), ("background_file_name", "battle_" + b.Id + ".png"),
                    ("m_card_id", b.EnemyCardId), ("display_limit_break_flag", 0), ("comment", "勝負よ！"), ("battle_type", "middle"), ("intimacy_exp", 0),
                    ("bonus_battle_point_rate", 0), ("play_limit_minutes", 0), ("appeal_m_item_id_list", ""), ("start_date", "2000-01-01 00:00:00"), ("end_date", "2099-12-31 23:59:59")));
                yield return ("m_battle_enemy", Row(("m_battle_enemy_id", b.Id), ("m_battle_id", b.Id), ("enemy_level", 1), ("enemy_name", b.Name), ("color", b.Color),
                    ("m_chara_id", Cards.Find(b.EnemyCardId).CharaId), ("m_card_id", b.EnemyCardId), ("display_limit_break_flag", 0), ("hurdle", b.Hurdle), ("point", b.Point)));
            }
            yield return ("m_card_link_skill", Row(("m_card_link_skill_id", Battles.LinkSkillId), ("skill_type", "param"), ("skill_name", "ふたりの息"),
                ("description", "キャラ1とキャラ2を同じ隊に"), ("effect_comment", "パラメータ10%アップ"), ("color", "red"), ("effect", 10)));
            for (int i = 0; i < Battles.LinkSkillCharas.Length; i++)
                yield return ("m_card_link_skill_condition", Row(("m_card_link_skill_condition_id", Battles.LinkSkillId * 10 + i), ("m_card_link_skill_id", Battles.LinkSkillId),
                    ("m_chara_id", Battles.LinkSkillCharas[i])));
            yield return ("m_deck_skill", Row(("m_deck_skill_id", Battles.DeckSkillId), ("m_fes_id", 0), ("m_chara_id", Battles.DeckSkillChara), ("count", Battles.DeckSkillCount),
                ("effect", 10), ("effect_type", "param"), ("skill_name", "おそろい"), ("skill_comment", "キャラ4を2枚"), ("effect_comment", "パラメータ10%アップ"),
                ("start_date", "2000-01-01 00:00:00"), ("end_date", "2099-12-31 23:59:59")));
            yield return ("m_item", Row(("m_item_id", Battles.BpItemId), ("item_category", "recovery"), ("item_type", "bp"), ("event_type", "main"),
                ("item_name", "BPドリンク"), ("description", "BPを1回復"), ("effect", 1), ("link_name", ""), ("link_scheme", "")));
            int id = 9100000;
            foreach (var chara in Cards.All.Select(c => c.CharaId).Distinct())
                foreach (var category in new[] { "battle_start", "battle_skill", "battle_result" })
                    yield return ("m_client_voice", Row(("m_client_voice_id", ++id), ("m_chara_id", chara), ("category_type", category),
                        ("comment", ""), ("voice_file_name", category + "_" + chara)));
        }
    }
}
