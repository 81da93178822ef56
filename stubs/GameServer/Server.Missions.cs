// Stand-in for the game's API and download server: the answers for MissionList, the beginner missions, the tutorial's steps.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The missions this server runs: each counts one thing of the player's state (its condition) up to its need,
    // and gives an item once received.
    public static class Missions
    {
        public sealed class Mission
        {
            public int Id;
            public int GroupId;
            public string Name;          // "{n}" shows n highlighted
            public string Condition;     // MMissionCondition.ConditionType name
            public int ConditionId;      // mission_group_clear: the group counted
            public int Need;
            public int ItemId;
            public int Count;
            public string UrlScheme = "";   // where an unfinished beginner mission's button leads
            public string LinkName = "";
        }

        public const int BeginnerGroupId = 1;   // MissionListSceneController.IsBeginnerMission
        public const int NotReceivable = 3301;  // AppErrorCode.AlreadyOwnedContent: not finished or already received

        // m_mission_group rows: id, name, short name (the tab), display_type.
        public static readonly (int id, string name, string shortName, string displayType)[] Groups =
        {
            (BeginnerGroupId, "ビギナーミッション", "ビギナー", "beginner"),
            (2, "通常ミッション", "通常", "normal"),
            (3, "ストーリーミッション", "ストーリー", "normal"),
        };

        public static readonly Mission[] All =
        {
            new Mission { Id = 1, GroupId = BeginnerGroupId, Name = "育成ボードを{1}マス進める", Condition = "card_tree", Need = 1, ItemId = Rules.GemItemId, Count = 50,
                UrlScheme = "LinkType=scene&name=CharaMenu", LinkName = "カード" },
            new Mission { Id = 2, GroupId = BeginnerGroupId, Name = "ストーリーを{2}話読む", Condition = "story_number_release", Need = 2, ItemId = Rules.LoginBonusItemId, Count = 100,
                UrlScheme = "LinkType=scene&name=StorySelect", LinkName = "ストーリー" },
            new Mission { Id = 3, GroupId = BeginnerGroupId, Name = "キャラクターを{3}人集める", Condition = "chara_get", Need = 3, ItemId = Rules.GemItemId, Count = 50,
                UrlScheme = "LinkType=scene&name=GachaTop", LinkName = "ガチャ" },
            // MissionListerCell.BeginnerBattleMissionId: its button opens the battle guide popup.
            new Mission { Id = 68, GroupId = BeginnerGroupId, Name = "クエストを{1}回クリアする", Condition = "quest", Need = 1, ItemId = Rules.GemItemId, Count = 50 },
            // Left out of the beginner list by the client, received with the last of the others.
            new Mission { Id = 5, GroupId = BeginnerGroupId, Name = "ビギナーミッションをすべて達成する", Condition = "mission_group_clear", ConditionId = BeginnerGroupId, Need = 4, ItemId = Rules.GemItemId, Count = 100 },
            new Mission { Id = 101, GroupId = 2, Name = "キャラクターを{3}人集める", Condition = "chara_get", Need = 3, ItemId = Rules.LoginBonusItemId, Count = 100 },
            new Mission { Id = 102, GroupId = 2, Name = "カードをレベル{10}にする", Condition = "card_level", Need = 10, ItemId = Rules.GemItemId, Count = 50 },
            new Mission { Id = 103, GroupId = 2, Name = "ランクを{5}にする", Condition = "rankup", Need = 5, ItemId = Rules.GemItemId, Count = 100 },
            new Mission { Id = 201, GroupId = 3, Name = "ストーリーを{1}話読む", Condition = "story_number_release", Need = 1, ItemId = Rules.LoginBonusItemId, Count = 50 },
            new Mission { Id = 202, GroupId = 3, Name = "ストーリーを{5}話読む", Condition = "story_number_release", Need = 5, ItemId = Rules.GemItemId, Count = 50 },
        };

        public static Mission Find(int id) { return Array.Find(All, m => m.Id == id); }

        // The condition's count in the player's state.
        public static int Progress(Player p, Mission m)
        {
            switch (m.Condition)
            {
                case "card_tree": return p.Cards.Sum(c => c.OpenedNodes.Count);
                case "story_number_release": return p.ReadStories.Count;
                case "chara_get": return p.Cards.Select(c => Cards.Find(c.MCardId)?.CharaId ?? 0).Distinct().Count();
                case "card_level": return p.Cards.Count == 0 ? 0 : p.Cards.Max(c => c.Level);
                case "rankup": return p.Rank;
                case "quest": return p.Quest.Clears.Values.Sum();
                case "mission_group_clear": return All.Count(o => o.GroupId == m.ConditionId && o.Id != m.Id && p.MissionsReceived.Contains(o.Id));
            }
            return 0;
        }

        // UMission.status: 0 received, 1 finished and not yet received, 9 not finished.
        public static int Status(Player p, Mission m)
        {
            if (p.MissionsReceived.Contains(m.Id)) return 0;
            return Progress(p, m) >= m.Need ? 1 : 9;
        }

        // The beginner missions show on Home until all of them are received.
        public static bool IsBeginner(Player p) { return All.Any(m => m.GroupId == BeginnerGroupId && !p.MissionsReceived.Contains(m.Id)); }
    }

    public sealed partial class Server
    {
        JsonObject MissionApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "mission/lists": return Ok(MissionLists(p));
                case "mission/beginner_list": return Ok(BeginnerList(p));
                case "mission/get_bonus": return MissionGetBonus(p, request);
            }
            return null;
        }

        static JsonObject MissionJson(Player p, Missions.Mission m, int status)
        {
            return new JsonObject
            {
                ["m_mission_id"] = m.Id,
                ["clear_count"] = Math.Min(Missions.Progress(p, m), m.Need),
                ["need_count"] = m.Need,
                ["status"] = status,
                ["end_date"] = DateText(new DateTime(2099, 12, 31, 23, 59, 59)),   // shown as no limit
            };
        }

        // The tabs' groups, each with its missions (the beginner group has its own list).
        JsonObject MissionLists(Player p)
        {
            var lists = new JsonArray();
            foreach (var g in Missions.Groups.Where(g => g.id != Missions.BeginnerGroupId))
                lists.Add(new JsonObject
                {
                    ["m_mission_group_id"] = g.id,
                    ["mission_list"] = new JsonArray(Missions.All.Where(m => m.GroupId == g.id).Select(m => (JsonNode)MissionJson(p, m, Missions.Status(p, m))).ToArray()),
                    ["normal_mission_list"] = new JsonArray(),
                    ["limited_mission_list"] = new JsonArray(),
                });
            return WithCommon(p, new JsonObject { ["mission_lists"] = lists });
        }

        // The beginner missions: the finished ones are received as the list is read, and show status 1 this once.
        JsonObject BeginnerList(Player p)
        {
            var list = new JsonArray();
            bool received;
            var statuses = new Dictionary<int, int>();
            do
            {
                received = false;
                foreach (var m in Missions.All.Where(m => m.GroupId == Missions.BeginnerGroupId && Missions.Status(p, m) == 1))
                {
                    p.MissionsReceived.Add(m.Id);
                    Give(p, m.ItemId, m.Count);
                    statuses[m.Id] = 1;
                    received = true;
                }
            } while (received);   // the group's clear counts the ones just received
            foreach (var m in Missions.All.Where(m => m.GroupId == Missions.BeginnerGroupId))
                list.Add(MissionJson(p, m, statuses.TryGetValue(m.Id, out int s) ? s : Missions.Status(p, m)));
            var data = WithCommon(p, new JsonObject { ["beginner_mission"] = new JsonObject { ["mission_list"] = list } });
            if (statuses.Count > 0) data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return data;
        }

        // Receives the listed missions' rewards; refused whole when one is not finished or already received.
        JsonObject MissionGetBonus(Player p, ApiRequest request)
        {
            var ids = (JsonNode.Parse(request.Get("m_mission_id_list") ?? "[]") as JsonArray ?? new JsonArray()).Select(n => (int)n).ToList();
            var missions = ids.Select(Missions.Find).ToList();
            if (missions.Count == 0 || missions.Any(m => m == null || m.GroupId == Missions.BeginnerGroupId || Missions.Status(p, m) != 1))
                return Error(Missions.NotReceivable, "受け取れないミッションです。");
            var bonuses = new JsonArray();
            foreach (var m in missions)
            {
                p.MissionsReceived.Add(m.Id);
                Give(p, m.ItemId, m.Count);
                bonuses.Add(new JsonObject { ["give_type"] = GiveItem, ["give_id"] = m.ItemId, ["give_count"] = m.Count, ["new_flag"] = false });
            }
            var data = WithCommon(p, new JsonObject { ["get_mission_bonus_list"] = bonuses });
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }

        // The tutorial's steps that end with one of their own calls (the others end with tutorial/step): the step moves on
        // before the call is answered, so its answer carries the next one.
        static readonly (int step, string api)[] TutorialStepCalls =
        {
            (20, "story/main_finish"),   // PrologueStart_1_2_3: the prologue story read
            (25, "gacha/play"),          // FriendGacha: the friend draw
            (30, "story/main_finish"),   // PrologueStart_4_5
            (40, "quest/play"),          // RoutineSetting: the partner set, the routine quest started
            (50, "quest/finish"),        // RoutinePlay
            (51, "tree/open"),           // CardTree1: the board's first node
            (60, "tree/open"),           // CardTree2: the second
            (61, "story/main_open"),     // CharaStorySelect: a story opened with its key
        };

        static readonly (int item, int count)[] TutorialQuestReward = { (301, 3), (302, 1), (Stories.MainKeyItemId, 1) };

        static void TutorialProgress(Player p, ApiRequest request)
        {
            // The first draw brings the friend points the tutorial's friend draw spends (its answer lists the items held).
            if (p.TutorialStep == Tutorials.FirstGacha && request.Name == "gacha/play") Give(p, Gachas.FriendPointItemId, Gachas.Find(21).CostItemCount);
            // The routine quest brings the stones the training board's two tutorial nodes take and the key the character story opens with.
            if (p.TutorialStep == 50 && request.Name == "quest/finish")
                foreach (var (item, count) in TutorialQuestReward) Give(p, item, count);
            if (TutorialStepCalls.Contains((p.TutorialStep, request.Name))) p.TutorialStep = Tutorials.Next(p.TutorialStep);
        }

        // Home's mission button: the beginner missions until all are received, the count of those ready to receive.
        static JsonObject MissionBadgeJson(Player p)
        {
            bool beginner = Missions.IsBeginner(p);
            int ready = Missions.All.Count(m => (m.GroupId == Missions.BeginnerGroupId) == beginner && Missions.Status(p, m) == 1);
            return new JsonObject { ["badge_count"] = ready, ["is_beginner"] = beginner, ["is_clear_notice"] = false, ["beginner_intro_flag"] = false };
        }
    }

    public sealed partial class MasterDatabase
    {
        static IEnumerable<(string table, Dictionary<string, object> row)> MissionRows(Player p)
        {
            foreach (var g in Missions.Groups)
                yield return ("m_mission_group", Row(("m_mission_group_id", g.id), ("name", g.name), ("short_name", g.shortName), ("m_card_id", 0),
                    ("display_limit_break_flag", 0), ("chara_name", "キャラクター" + p.HomeCharaId), ("comment", "ミッションをクリアして報酬を受け取ろう！"),
                    ("background_file_name", ""), ("image_file_name", ""), ("start_date", null), ("end_date", null), ("display_type", g.displayType)));
            yield return ("m_item", Row(("m_item_id", Gachas.FriendPointItemId), ("item_category", "others"), ("item_type", "point"),
                ("event_type", ""), ("item_name", "フレンドポイント"), ("description", "フレンドガチャを引けます。"), ("effect", 0), ("link_name", ""), ("link_scheme", "")));
            // One condition and one detail a mission, numbered as the mission.
            foreach (var m in Missions.All)
            {
                yield return ("m_mission", Row(("m_mission_id", m.Id), ("m_mission_group_id", m.GroupId), ("name", m.Name), ("give_type", "item"),
                    ("give_id", m.ItemId), ("give_count", m.Count), ("url_scheme", m.UrlScheme), ("link_name", m.LinkName)));
                yield return ("m_mission_condition", Row(("m_mission_condition_id", m.Id), ("condition_type", m.Condition), ("condition_id", m.ConditionId),
                    ("condition_rare", "none"), ("condition_num", m.Need), ("max_count", 0), ("description", m.Name.Replace("{", "").Replace("}", ""))));
                yield return ("m_mission_detail", Row(("m_mission_detail_id", m.Id), ("m_mission_id", m.Id), ("m_mission_condition_id", m.Id),
                    ("need_count", m.Need), ("description", m.Name.Replace("{", "").Replace("}", ""))));
            }
        }
    }
}
