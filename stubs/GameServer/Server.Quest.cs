// Stand-in for the game's API and download server: the answers for the quests (area and stage select, the quest deck select, QuestMain and its result).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The quests this server runs: areas, each with one stage (difficulty) holding quests of a few waves.
    public static class Quests
    {
        public sealed class Quest
        {
            public int Id;
            public int AreaId;
            public int StageId;
            public string Name;
            public int NpcCardId;     // the quest's partner card (m_quest.m_card_id): the npc beside the deck's cards
            public int Cost;          // LP
            public int Waves;
            public int RankExp;       // player experience at the finish
            public int CardExp;       // each deck card's experience at the finish
            public int IntimacyExp;   // each deck character's bond experience at the finish
            public int DropItemId;    // the jewel a choice drops
            public int CompleteItemId; public int CompleteCount;   // the missions' complete bonus
            public int FesPoint;      // event points the finish gives (an event's quest)
        }

        public sealed class Area
        {
            public int Id;
            public int StageId;
            public string Name;
        }

        public static readonly Area[] Areas =
        {
            new Area { Id = 1, StageId = 11, Name = "はじまりの街" },
            new Area { Id = 2, StageId = 21, Name = "港の丘" },
        };

        public static readonly Quest[] All =
        {
            new Quest { Id = 101, AreaId = 1, StageId = 11, Name = "駅前の広場", NpcCardId = 9001, Cost = 3, Waves = 3, RankExp = 60, CardExp = 150, IntimacyExp = 30, DropItemId = JewelItemId, CompleteItemId = Rules.GemItemId, CompleteCount = 5 },
            new Quest { Id = 102, AreaId = 1, StageId = 11, Name = "商店街", NpcCardId = 9001, Cost = 4, Waves = 3, RankExp = 80, CardExp = 200, IntimacyExp = 40, DropItemId = JewelItemId, CompleteItemId = Rules.GemItemId, CompleteCount = 5 },
            new Quest { Id = 201, AreaId = 2, StageId = 21, Name = "灯台の下", NpcCardId = 9002, Cost = 5, Waves = 3, RankExp = 100, CardExp = 250, IntimacyExp = 50, DropItemId = JewelItemId, CompleteItemId = Rules.GemItemId, CompleteCount = 10 },
            // Locked until an activation item opens it (Server.Items.cs: Items.ActivateLocks).
            new Quest { Id = 202, AreaId = 2, StageId = 21, Name = "灯台の上", NpcCardId = 9002, Cost = 5, Waves = 3, RankExp = 120, CardExp = 300, IntimacyExp = 60, DropItemId = JewelItemId, CompleteItemId = Rules.GemItemId, CompleteCount = 10 },
            // The running event's quest (its area and stage in Server.Events.cs): its finish gives event points.
            new Quest { Id = 901, AreaId = Fes.AreaId, StageId = Fes.StageId, Name = "祭りの広場", NpcCardId = 9001, Cost = 2, Waves = 3, RankExp = 40, CardExp = 100, IntimacyExp = 20, DropItemId = JewelItemId, CompleteItemId = Rules.GemItemId, CompleteCount = 5, FesPoint = 80 },
        };

        public const int LpItemId = 800;      // an LP recovery item (ItemType.ap)
        public const int LpItemEffect = 50;   // LP one item gives: a percentage of the LP max, as the client counts it
        public const int JewelItemId = 801;   // the jewel the quests drop
        public const int BuildingId = 1;
        public const int FeverWave = 2;       // fever lasts this many waves
        public const float FeverRate = 1.5f;  // an npc's talk in fever (quest_info.fever_rate)
        public static readonly int[] TalkExp = { 50, 100 };   // the talk gauge's marks, a story each (QuestPlayTalkGaugeController: 10, 50 or 100)
        // What one wave's choice adds: the deck's card, or the npc.
        public static readonly (int fever, int talk, int intimacy, int rank, int card) CardScore = (40, 20, 5, 10, 20), NpcScore = (60, 30, 0, 5, 10);

        // The missions of every quest, by number: MissionType name and text.
        public static readonly (string type, string text)[] Missions = { ("fever", "フィーバーを1回発生させる"), ("talk", "トークを1つ見る"), ("with", "すべてのウェーブでパートナーを選ぶ") };

        public static Quest Find(int id) { return Array.Find(All, q => q.Id == id); }
    }

    // A player's quests: the clears and the one under way.
    public sealed class QuestState
    {
        public Dictionary<int, int> Clears = new Dictionary<int, int>();   // m_quest_id to clear count
        public int Playing;                 // m_quest_id under way, 0 for none
        public int DeckNumber;
        public List<int> Selects = new List<int>();   // the branch chosen in each wave played (1: the deck's card, 2: the npc)
        public int Fever, FeverRest, Talk;
        public int Drops;                   // jewels dropped so far
        public bool Fevered;                // a fever was reached in this play
        public HashSet<int> Missions = new HashSet<int>();   // missions cleared: m_quest_mission_id
        public HashSet<int> Talks = new HashSet<int>();      // talks seen: m_quest_id * 10 + the talk's number

        public QuestState() { }
        // The next play's state: what lasts across quests (the clears, the missions cleared, the talks seen) kept, the play's own reset.
        public QuestState(QuestState last) { Clears = last.Clears; Missions = last.Missions; Talks = last.Talks; }
    }

    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject QuestApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "area/list": return Ok(AreaList(p));
                case "quest/info": return QuestInfo(p, request);
                case "quest/play": return QuestPlay(p, request);
                case "quest/wave_play": return QuestWavePlay(p, request);
                case "quest/finish": return QuestFinish(p, request);
                case "quest/retire": return QuestRetire(p);
                case "story/quest_start": return QuestStoryStart(p, request);
                case "item/consume": return ItemConsume(p, request);
            }
            return null;
        }

        // The client reads these enums as numbers: GiveType.item; CharaType card 0, npc 1; DropType red 0; LastBonusType normal 1.
        const int GiveItem = 1;

        static JsonObject QuestPlaceJson(Player p, Quests.Quest q)
        {
            return new JsonObject
            {
                ["m_quest_id"] = q.Id,
                ["clear_count"] = p.Quest.Clears.TryGetValue(q.Id, out int n) ? n : 0,
                ["stamina_m_item_id"] = 0, ["stamina_cost"] = q.Cost,
                ["talk"] = TalksSeen(p, q), ["talk_max"] = Quests.TalkExp.Length,
                ["cleared_mission"] = ClearedMissions(p, q),
                ["is_playable"] = true,
                ["select_flag"] = false,
                ["activate_item_info"] = new JsonObject { ["is_active"] = false, ["m_item_id"] = 0, ["limit_type"] = "none" },
                ["display_item_list"] = new JsonArray(),
                ["condition_info"] = new JsonArray(),
            }.WithActivateLock(p, q);
        }

        // The quests as the admin route shows them: the one under way, its choices, the clears.
        internal static JsonObject QuestAdminJson(Player p)
        {
            return new JsonObject
            {
                ["playing"] = p.Quest.Playing,
                ["selects"] = new JsonArray(p.Quest.Selects.Select(b => (JsonNode)b).ToArray()),
                ["clears"] = new JsonObject(p.Quest.Clears.Select(c => KeyValuePair.Create(c.Key.ToString(), (JsonNode)c.Value))),
            };
        }

        // The mission numbers of the quest cleared so far.
        static JsonArray ClearedMissions(Player p, Quests.Quest q)
        {
            return new JsonArray(Enumerable.Range(1, Quests.Missions.Length).Where(n => p.Quest.Missions.Contains(q.Id * 10 + n)).Select(n => (JsonNode)n).ToArray());
        }

        // How many of the quest's talks the player has seen.
        static int TalksSeen(Player p, Quests.Quest q)
        {
            return Enumerable.Range(1, Quests.TalkExp.Length).Count(n => p.Quest.Talks.Contains(q.Id * 10 + n));
        }

        static JsonObject AreaStageJson(Player p, Quests.Area a)
        {
            var quests = Quests.All.Where(q => q.AreaId == a.Id).ToList();
            return new JsonObject
            {
                ["m_area_stage_id"] = a.StageId, ["m_area_id"] = a.Id, ["remaining_seconds"] = -1,
                ["talk"] = quests.Sum(q => TalksSeen(p, q)), ["talk_max"] = quests.Count * Quests.TalkExp.Length, ["mission"] = quests.Sum(q => ClearedMissions(p, q).Count), ["mission_max"] = quests.Count * Quests.Missions.Length, ["weekly_type"] = 0,
                ["stamina_m_item_id"] = 0, ["stamina_cost"] = quests.Min(q => q.Cost),
                ["is_enable"] = true, ["is_revival"] = false, ["is_clear"] = quests.All(q => p.Quest.Clears.ContainsKey(q.Id)), ["enemy_level"] = 1,
                ["quest_list"] = new JsonArray(quests.Select(q => (JsonNode)QuestPlaceJson(p, q)).ToArray()),
                ["battle_list"] = new JsonArray(), ["label_list"] = new JsonArray(), ["display_cost_list"] = new JsonArray(),
            };
        }

        JsonObject AreaList(Player p)
        {
            var data = WithCommon(p, new JsonObject());
            var main = new JsonObject
            {
                ["easy"] = new JsonArray(Quests.Areas.Select(a => (JsonNode)AreaStageJson(p, a)).Concat(Battles.All.Select(b => (JsonNode)BattleStageJson(b))).ToArray()),
                ["normal"] = new JsonArray(), ["hard"] = new JsonArray(),
            };
            // The running event's stage with its encounter battle (BattleFriendSelect finds the event's battle among these).
            var events = new JsonArray();
            if (DateTime.Now >= Fes.Start && DateTime.Now <= Fes.End)
                events.Add(FesBattleStageJson(quests: Quests.All.Where(q => q.AreaId == Fes.AreaId).Select(q => (JsonNode)QuestPlaceJson(p, q)).ToArray()));
            if (p.RevivalOpened) events.Add(FesBattleStageJson(Towers.RevivalAreaId, Towers.RevivalAreaId, Towers.RevivalAreaId, true));
            data["area"] = new JsonObject { ["main"] = main, ["weekly"] = new JsonArray(), ["events"] = events };
            data["tab_list"] = new JsonArray(
                new JsonObject { ["category_type"] = "main", ["badge_type"] = "none" },
                new JsonObject { ["category_type"] = "weekly", ["badge_type"] = "none" },
                new JsonObject { ["category_type"] = "events", ["badge_type"] = "none" });
            data["label_list"] = new JsonArray();
            data["popup_info"] = new JsonObject();
            var playing = Quests.Find(p.Quest.Playing);
            data["quest_status"] = new JsonObject
            {
                ["is_active_quest"] = playing != null, ["m_area_id"] = playing?.AreaId ?? 0, ["m_quest_id"] = playing?.Id ?? 0,
                ["stage_type"] = "easy", ["deck_number"] = p.Quest.DeckNumber, ["is_revival"] = false,
                ["stamina_m_item_id"] = 0, ["stamina_cost"] = playing?.Cost ?? 0,
            };
            return data;
        }

        JsonObject QuestInfo(Player p, ApiRequest request)
        {
            var q = Quests.Find(request.GetInt("m_quest_id"));
            if (q == null) return Error(1200, "クエストがありません。");
            var data = WithCommon(p, new JsonObject());
            data["quest_info"] = new JsonObject
            {
                ["fever_value"] = 0, ["fever_wave_rest"] = 0, ["stamina_m_item_id"] = 0, ["stamina_cost"] = q.Cost,
                ["display_cost_list"] = new JsonArray(),
            };
            // The quest decks as deck/list answers them.
            var decks = (JsonObject)DeckList(p, "quest")["data"];
            data["deck_info"] = new JsonObject
            {
                ["default_quest_deck_number"] = decks["default_quest_deck_number"]?.DeepClone(),
                ["active_quest_deck_number"] = decks["active_quest_deck_number"]?.DeepClone(),
                ["deck_list"] = decks["deck_list"]?.DeepClone(),
                ["chara_intimacy_list"] = decks["chara_intimacy_list"]?.DeepClone(),
            };
            data["support_item_info"] = new JsonArray();
            return Ok(data);
        }

        static JsonObject Score((int fever, int talk, int intimacy, int rank, int card) s)
        {
            return new JsonObject { ["fever_value"] = s.fever, ["talk_exp"] = s.talk, ["intimacy_exp"] = s.intimacy, ["rank_exp"] = s.rank, ["card_exp"] = s.card };
        }

        // The deck's cards under way (0 for an empty slot).
        static List<OwnedCard> QuestDeck(Player p)
        {
            var deck = p.Decks.Of("quest", p.Quest.DeckNumber).FirstOrDefault();
            return deck == null ? new List<OwnedCard>() : deck.Members.Select(n => p.Cards.FirstOrDefault(c => c.CardNumber == n)).ToList();
        }

        // Wave w (from 1): the first choice (SelectStatus.Right) is a deck card (in turn), the second (Left) the quest's npc; each drops the quest's jewel.
        static JsonArray WaveList(Player p, Quests.Quest q)
        {
            var cards = QuestDeck(p).Where(c => c != null).ToList();
            var list = new JsonArray();
            for (int w = 1; w <= q.Waves; w++)
            {
                var card = cards.Count == 0 ? null : cards[(w - 1) % cards.Count];
                var npc = Cards.Find(q.NpcCardId);
                JsonObject Select(int cardId, int charaId, string type, int count) => new JsonObject
                {
                    ["character_info"] = new JsonObject
                    {
                        ["m_card_id"] = cardId, ["m_chara_id"] = charaId, ["comment"] = type == "npc" ? "こっちだよ！" : "一緒に行こう！",
                        ["voice_file_name"] = "", ["type"] = type == "npc" ? 1 : 0, ["display_limit_break_flag"] = false,
                    },
                    ["bonus_list"] = new JsonArray(new JsonObject { ["give_type"] = GiveItem, ["give_id"] = q.DropItemId, ["give_count"] = count, ["new_flag"] = false, ["box_id"] = 1 }),
                };
                list.Add(new JsonObject
                {
                    ["wave"] = w, ["encount_battle_flag"] = false,
                    ["select_list"] = new JsonArray(
                        card == null ? Select(npc.Id, npc.CharaId, "npc", 1) : Select(card.MCardId, Cards.Find(card.MCardId).CharaId, "card", 1),
                        Select(npc.Id, npc.CharaId, "npc", 2)),
                });
            }
            return list;
        }

        JsonObject QuestPlayJson(Player p, Quests.Quest q)
        {
            var data = WithCommon(p, new JsonObject());
            data["quest_info"] = new JsonObject
            {
                ["background_file_name"] = "quest_bg_" + q.AreaId + ".png",
                ["m_quest_building_id"] = Quests.BuildingId,
                ["talk_exp_list"] = new JsonArray(Quests.TalkExp.Select(t => (JsonNode)t).ToArray()),
                ["wave_add_score"] = new JsonObject { ["card"] = Score(Quests.CardScore), ["npc"] = Score(Quests.NpcScore) },
                ["fever_rate"] = Quests.FeverRate.ToString(CultureInfo.InvariantCulture),
                ["fever_wave"] = Quests.FeverWave,
                ["drop_list"] = new JsonArray(new JsonObject
                {
                    ["image_file_name"] = "jewel_red.png", ["type"] = 0, ["color"] = "#ff0000",
                    ["item_id_list"] = new JsonArray(q.DropItemId),
                }),
            };
            data["cleared_mission"] = ClearedMissions(p, q);
            data["status_info"] = new JsonObject
            {
                ["wave"] = p.Quest.Selects.Count,
                // The branch chosen in each wave so far, 0 for the waves to come (QuestPlayBackGroundController keeps one a wave).
                ["select_list"] = new JsonArray(Enumerable.Range(0, q.Waves).Select(i => (JsonNode)(i < p.Quest.Selects.Count ? p.Quest.Selects[i] : 0)).ToArray()),
                // The gauges as the quest began: QuestPlayController.Init replays the waves played (select_list) on them.
                ["fever_value"] = 0, ["fever_wave_rest"] = 0, ["talk_exp"] = 0, ["rank_exp"] = 0,
                ["card_list"] = new JsonArray(QuestDeck(p).Select(c => c == null ? null : (JsonNode)new JsonObject
                {
                    ["m_card_id"] = c.MCardId, ["card_exp"] = c.Exp, ["display_limit_break_flag"] = c.DisplayLimitBreak,
                }).ToArray()),
            };
            data["wave_list"] = WaveList(p, q);
            data["last_bonus_info"] = new JsonObject
            {
                ["m_quest_last_bonus_id"] = 1,
                ["last_bonus_info"] = new JsonObject { ["m_quest_last_bonus_id"] = 1, ["type"] = 1, ["effect_comment"] = "最後のひと押し！", ["effect_file_name"] = "" },
                ["add_score_info"] = Score(Quests.NpcScore),
                ["bonus_list"] = new JsonArray(),
            };
            return data;
        }

        // CardListUtil.CoSetRecommendedQuestDeck posts the category, deck number and members through a holder whose names the code
        // does not spell out: they are read by their form and order (a deck category's name, the value after it, the "[n,...]" list).
        static void NameDeckForm(ApiRequest request)
        {
            var values = request.Form.ToList();
            int at = values.FindIndex(v => Enum.TryParse<Category>(v.Value, out _) && !int.TryParse(v.Value, out _));
            if (at < 0 || at + 1 >= values.Count) return;
            request.Form["deck_category"] = values[at].Value;
            request.Form["deck_number"] = values[at + 1].Value;
            var list = values.Skip(at + 1).FirstOrDefault(v => v.Value != null && v.Value.StartsWith("[") && v.Value.EndsWith("]")).Value;
            if (list != null) request.Form["members"] = list;
        }

        // Starts the quest (paying its LP), or carries on with the one under way.
        JsonObject QuestPlay(Player p, ApiRequest request)
        {
            var q = Quests.Find(request.GetInt("m_quest_id"));
            if (q == null) return Error(1200, "クエストがありません。");
            if (Items.ActivateLocked(p, q.Id)) return Error(1200, "このクエストはまだ開いていません。");
            if (p.Quest.Playing != q.Id)
            {
                if (p.Lp < q.Cost) return Error(1200, "LPが足りません。"); // the client checks before it asks
                p.Lp -= q.Cost;
                p.Quest = new QuestState(p.Quest) { Playing = q.Id, DeckNumber = request.GetInt("deck_number", p.Decks.DefaultQuest) };
            }
            return Ok(QuestPlayJson(p, q));
        }

        // One wave's choice: the gauges move as QuestPlayController moves them.
        JsonObject QuestWavePlay(Player p, ApiRequest request)
        {
            var q = Quests.Find(p.Quest.Playing);
            if (q == null || request.GetInt("m_quest_id") != q.Id) return Error(1200, "クエスト中ではありません。");
            int wave = request.GetInt("wave");
            if (wave != p.Quest.Selects.Count + 1 || wave > q.Waves) return Error(1200, "ウェーブが違います。");
            int branch = request.GetInt("select_branch");
            if (branch != 1 && branch != 2) return Error(1200, "選択が違います。");
            // As QuestPlayController's SetFeverValue and SetTalkExpValue: the gauge grows outside fever only (both kept within 0-100);
            // in fever an npc's talk is raised by the fever rate and the choice's jewels are doubled; the last fever wave empties the gauge.
            bool npc = branch == 2 || !QuestDeck(p).Any(c => c != null);
            var s = npc ? Quests.NpcScore : Quests.CardScore;
            var st = p.Quest;
            bool fever = st.FeverRest > 0;
            int feverCount = fever ? Quests.FeverWave - st.FeverRest : 0;
            st.Fever = Math.Clamp(st.Fever + (feverCount > 0 ? 0 : s.fever), 0, 100);
            st.Talk = Math.Clamp(st.Talk + (int)(s.talk * (fever && npc ? Quests.FeverRate : 1f)), 0, 100);
            st.Drops += (npc ? 2 : 1) * (fever ? 2 : 1);
            if (fever) { if (--st.FeverRest == 0) st.Fever = 0; }
            else if (st.Fever >= 100) { st.FeverRest = Quests.FeverWave; st.Fevered = true; }
            st.Selects.Add(branch);
            return Ok(WithCommon(p, new JsonObject()));
        }

        JsonObject QuestRetire(Player p)
        {
            p.Quest = new QuestState(p.Quest);
            var data = WithCommon(p, new JsonObject());
            data["result"] = true;
            return Ok(data);
        }

        JsonObject QuestStoryStart(Player p, ApiRequest request)
        {
            var q = Quests.Find(request.GetInt("m_quest_id"));
            if (q == null) return Error(1200, "クエストがありません。");
            int number = Quests.TalkExp.Count(t => t <= request.GetInt("talk_exp"));
            if (number > 0) p.Quest.Talks.Add(q.Id * 10 + number);   // the talk seen (area/list counts them)
            var data = WithCommon(p, new JsonObject());
            data["story_info"] = new JsonObject
            {
                ["script_file_name"] = "quest_" + q.Id + "_" + number, ["name"] = q.Name, ["title"] = q.Name + "のお話", ["story_number"] = number, ["prefix"] = "",
            };
            return Ok(data);
        }

        // A quest's talk (/story/quest_<m_quest_id>_<number>.xml) in the story loader's format: the quest's background and two lines of its partner.
        internal static byte[] QuestScenario(string path)
        {
            var m = System.Text.RegularExpressions.Regex.Match(path, @"^/story/quest_(\d+)_(\d+)\.xml$");
            var q = m.Success ? Quests.Find(int.Parse(m.Groups[1].Value)) : null;
            if (q == null) return null;
            var npc = Cards.Find(q.NpcCardId);
            string xml =
                "<story><sheet number=\"1\"><block label=\"s1.t1\">" +
                "<image name=\"quest_bg_" + q.AreaId + ".png\"><act_fix far=\"BACKGROUND\"/></image>" +
                "<piece label=\"s1.t1.l1\"><text speaker=\"キャラクター" + npc.CharaId + "\" message=\"" + q.Name + "、いい所だね。\"/></piece>" +
                "<piece label=\"s1.t1.l2\"><text speaker=\"キャラクター" + npc.CharaId + "\" message=\"お話" + m.Groups[2].Value + "、おしまい。\"/></piece>" +
                "<act_jump switch=\"END\"/></block></sheet></story>";
            return System.Text.Encoding.UTF8.GetBytes(xml);
        }

        // The player's rank after gaining experience: need_exp = rank * NeedExpPerRank at each rank.
        internal static (int rank, int exp) AddRankExp(int rank, int exp, int add)
        {
            exp += add;
            while (exp >= rank * Rules.NeedExpPerRank) { exp -= rank * Rules.NeedExpPerRank; rank++; }
            return (rank, exp);
        }

        // Experience before and after, with the progress through each level in percent (ExpInfoDto).
        static JsonObject Progress(int before, int beforeNeed, int after, int afterNeed, int add)
        {
            return new JsonObject { ["before"] = before, ["add"] = add, ["before_progress"] = before * 100 / beforeNeed, ["after_progress"] = after * 100 / afterNeed };
        }

        // A character's bond raised by add (a quest's or a battle's), as the results read it.
        static JsonObject AddIntimacy(Player p, int chara, int add)
        {
            p.IntimacyExp.TryGetValue(chara, out int before);
            p.IntimacyExp[chara] = before + add;
            var (levelBefore, expBefore) = Charas.Level(before);
            var (levelAfter, expAfter) = Charas.Level(before + add);
            return new JsonObject
            {
                ["m_chara_id"] = chara,
                ["intimacy"] = new JsonObject { ["before"] = levelBefore, ["after"] = levelAfter, ["max"] = Charas.MaxIntimacy },
                ["intimacy_exp"] = new JsonObject
                {
                    ["before"] = expBefore, ["after"] = expAfter, ["add"] = add,
                    ["before_progress"] = Charas.Progress(levelBefore, expBefore), ["after_progress"] = Charas.Progress(levelAfter, expAfter),
                    ["max"] = levelAfter == Charas.MaxIntimacy ? 0 : Charas.NeedExp(levelAfter),
                },
            };
        }

        JsonObject QuestFinish(Player p, ApiRequest request)
        {
            var q = Quests.Find(p.Quest.Playing);
            if (q == null || request.GetInt("m_quest_id", q.Id) != q.Id) return Error(1200, "クエスト中ではありません。");
            if (p.Quest.Selects.Count < q.Waves) return Error(1200, "まだウェーブが残っています。");
            var st = p.Quest;

            // Player rank.
            int beforeRank = p.Rank, beforeExp = p.Exp;
            (p.Rank, p.Exp) = AddRankExp(p.Rank, p.Exp, q.RankExp);
            bool rankUp = p.Rank > beforeRank;
            if (rankUp) p.Lp = Math.Max(p.Lp, Rules.MaxLp);

            // Each deck card's experience and its character's bond.
            var cards = new JsonArray();
            var intimacies = new JsonArray();
            foreach (var c in QuestDeck(p).Where(c => c != null))
            {
                int beforeLevel = c.Level, beforeCardExp = c.Exp;
                c.Exp += q.CardExp;
                while (c.Level < Cards.ExpLevels && c.Exp >= c.Level * 100) { c.Exp -= c.Level * 100; c.Level++; }
                int chara = Cards.Find(c.MCardId).CharaId;
                p.IntimacyExp.TryGetValue(chara, out int bond);
                var (bondLevel, bondExp) = Charas.Level(bond);
                cards.Add(new JsonObject
                {
                    ["card_number"] = c.CardNumber, ["m_card_id"] = c.MCardId, ["display_limit_break_flag"] = c.DisplayLimitBreak,
                    ["max"] = Cards.ExpLevels,
                    ["card_level"] = new JsonObject { ["before"] = beforeLevel, ["add"] = c.Level - beforeLevel },
                    ["card_exp"] = Progress(beforeCardExp, beforeLevel * 100, c.Exp, c.Level * 100, q.CardExp),
                    ["intimacy"] = new JsonObject { ["before"] = bondLevel, ["add"] = 0 },
                    ["intimacy_exp"] = new JsonObject { ["before"] = bondExp, ["add"] = 0, ["before_progress"] = Charas.Progress(bondLevel, bondExp), ["after_progress"] = Charas.Progress(bondLevel, bondExp) },
                });
                if (intimacies.Any(i => (int)i["m_chara_id"] == chara)) continue;
                intimacies.Add(AddIntimacy(p, chara, q.IntimacyExp));
            }

            // An event's quest: its points, and the point bonuses they reach (their items given), as the event's battle gives them.
            if (q.FesPoint > 0) { ReachFesPointBonuses(p, FesPoint(p), FesPoint(p) + q.FesPoint); SetFesPoint(p, FesPoint(p) + q.FesPoint); }
            int drops = st.Drops;   // the jewels the choices dropped
            Give(p, q.DropItemId, drops);
            bool first = !st.Clears.ContainsKey(q.Id);
            st.Clears[q.Id] = (first ? 0 : st.Clears[q.Id]) + 1;
            if (first) Give(p, q.CompleteItemId, q.CompleteCount);

            // The missions: cleared before, cleared now, or not.
            var progress = new JsonArray();
            for (int n = 1; n <= Quests.Missions.Length; n++)
            {
                int id = q.Id * 10 + n;
                bool now = n == 1 ? st.Fevered : n == 2 ? st.Talk >= Quests.TalkExp[0] : st.Selects.All(b => b == 2);
                progress.Add(st.Missions.Contains(id) ? 2 : now ? 1 : 0);   // MissionStatus: cleared, clear, not_clear
                if (now) st.Missions.Add(id);
            }

            var data = WithCommon(p, new JsonObject());
            var npc = Cards.Find(q.NpcCardId);
            data["character_info"] = new JsonObject { ["m_card_id"] = npc.Id, ["m_chara_id"] = npc.CharaId, ["comment"] = "おつかれさま！", ["voice_file_name"] = "", ["display_limit_break_flag"] = false };
            data["is_display_replay"] = false;
            data["quest_result"] = new JsonObject
            {
                ["talk_exp_info"] = new JsonObject { ["before"] = 0, ["after"] = st.Talk, ["add"] = st.Talk, ["talk_exp_list"] = new JsonArray(Quests.TalkExp.Select(t => (JsonNode)t).ToArray()) },
                ["talk_bonus_list"] = new JsonArray(),
                ["rank_info"] = new JsonObject
                {
                    ["is_rankup"] = rankUp,
                    ["rank"] = new JsonObject { ["before"] = beforeRank, ["add"] = p.Rank - beforeRank },
                    ["rank_exp"] = Progress(beforeExp, beforeRank * Rules.NeedExpPerRank, p.Exp, p.Rank * Rules.NeedExpPerRank, q.RankExp),
                    ["rankup_bonus"] = new JsonObject { ["add_max_lp"] = 0, ["add_max_sp"] = 0, ["add_max_friend"] = rankUp ? 1 : 0, ["add_story_key"] = 0 },
                    ["max"] = 99,
                },
                ["card_list"] = cards,
                ["intimacy_list"] = intimacies,
                ["mission_progress"] = progress,
                ["drop_list"] = new JsonArray(new JsonObject { ["give_type"] = GiveItem, ["give_id"] = q.DropItemId, ["give_count"] = drops }),
            };
            data["player_update"] = new JsonObject
            {
                ["card_list_update"] = new JsonArray(p.Cards.Select(c => (JsonNode)DeckCardJson(p, c)).ToArray()),
                ["item_list_update"] = ItemList(p),
            };
            p.Quest = new QuestState(st);
            return Ok(data);
        }

        // An LP recovery item used use_count times.
        JsonObject ItemConsume(Player p, ApiRequest request)
        {
            int id = request.GetInt("m_item_id"), count = request.GetInt("use_count", 1);
            if (id != Quests.LpItemId) return null;
            if (count < 1 || Held(p, id) < count) return Error(1200, "アイテムが足りません。");
            if (p.Lp >= Rules.MaxLp) return Error(3101, "LPは満タンです。"); // AppErrorCode.AlreadyLpMax
            Give(p, id, -count);
            p.Lp += Rules.MaxLp * Quests.LpItemEffect / 100 * count;
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> QuestRows(Player p)
        {
            foreach (var a in Quests.Areas)
            {
                yield return ("m_area", Row(("m_area_id", a.Id), ("m_fes_id", 0), ("m_revival_fes_id", 0), ("area_category", "main"), ("weekly_type", 0),
                    ("area_name", a.Name), ("max_none_bonus_battle_count", 0), ("bonus_battle_appear_rate", 0), ("wave_encount_battle_rate", 0),
                    ("start_date", "2020-01-01 00:00:00"), ("end_date", "2099-12-31 23:59:59")));
                yield return ("m_area_stage", Row(("m_area_stage_id", a.StageId), ("m_area_id", a.Id), ("stage_type", "easy"), ("stage_name", a.Name),
                    ("release_rank", 1), ("condition_description", ""), ("stamina_cost", Quests.All.Where(q => q.AreaId == a.Id).Min(q => q.Cost)), ("icon_file_name", "")));
            }
            foreach (var q in Quests.All)
            {
                yield return ("m_quest", Row(("m_quest_id", q.Id), ("quest_name", q.Name), ("slim_quest_name", q.Name), ("background_file_name", "quest_bg_" + q.AreaId + ".png"),
                    ("display_limit_break_flag", 0), ("card_comment", "よろしくね"), ("m_card_id", q.NpcCardId), ("m_area_stage_id", q.StageId),
                    ("m_quest_building_id", Quests.BuildingId), ("appeal_m_item_id_list", q.DropItemId.ToString())));
                // Three missions a quest (QuestDeckSelectController.DisplayMissionData shows three): a fever, a talk, the partner chosen in every wave.
                for (int n = 1; n <= Quests.Missions.Length; n++)
                    yield return ("m_quest_mission", Row(("m_quest_mission_id", q.Id * 10 + n), ("m_area_id", q.AreaId), ("stage_type", "easy"), ("m_quest_id", q.Id),
                        ("number", n), ("mission_type", Quests.Missions[n - 1].type), ("m_quest_mission_condition_id", n), ("condition_id", 0), ("condition_value", 1),
                        ("give_type", "item"), ("give_id", Rules.GemItemId), ("give_count", 1),
                        ("clear_status", p.Quest.Missions.Contains(q.Id * 10 + n) ? "cleared" : "not_clear")));
                yield return ("m_quest_mission_complete_bonus", Row(("m_quest_id", q.Id), ("give_type", "item"), ("give_id", q.CompleteItemId), ("give_count", q.CompleteCount)));
            }
            for (int n = 1; n <= Quests.Missions.Length; n++)
                yield return ("m_quest_mission_condition", Row(("m_quest_mission_condition_id", n), ("description", Quests.Missions[n - 1].text)));
            yield return ("m_quest_building", Row(("m_quest_building_id", Quests.BuildingId), ("main_type_name", "ueno"), ("sub_type_name", "day"),
                ("stand_object_flag", 0), ("sidewalk_flag", 0), ("common_ground_flag", 1), ("common_sky_flag", 1)));
            yield return ("m_item", Row(("m_item_id", Quests.LpItemId), ("item_category", "recovery"), ("item_type", "ap"), ("event_type", "main"),
                ("item_name", "LP回復ドリンク"), ("description", "LPを" + Quests.LpItemEffect + "%回復する"), ("effect", Quests.LpItemEffect), ("link_name", ""), ("link_scheme", "")));
            yield return ("m_item", Row(("m_item_id", Quests.JewelItemId), ("item_category", "others"), ("item_type", "stone_red"), ("event_type", ""),
                ("item_name", "赤いジュエル"), ("description", "クエストで手に入るジュエル"), ("effect", 0), ("link_name", ""), ("link_scheme", "")));
        }
    }
}
