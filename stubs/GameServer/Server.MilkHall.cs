// Stand-in for the game's API and download server: the answers for the milk hall.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The milk hall's rules: one hall, its ranks by the members' total parameters, its talks.
    public static class MilkHall
    {
        public const int HallId = 1;
        public const int MaxCount = 3;            // outings a day
        public const int MaxRecoveries = 2;       // count recoveries a day
        public const int CountItemId = 701;       // restores one outing (item_type hakoniwa_count)
        public const int CountItemEffect = 1;
        public const int FinishGems = 20;         // finishing an outing at once (the gem tab says 20: MilkHallItemUsePopup.InitializeDiaTab)
        public static readonly TimeSpan PlayTime = TimeSpan.FromHours(1);

        // rank, the total parameters it needs, the gems it gives
        public static readonly (string rank, int need, int gems)[] Ranks = { ("C", 0, 10), ("B", 800, 20), ("A", 1500, 30), ("S", 2500, 50) };

        // m_hakoniwa_script rows: id, talk_type, talk_member, file, the name the talk list shows
        public static readonly (int id, string type, string members, string file, string name)[] Scripts =
        {
            (1, "solo", "1", "hakoniwa_1", "ひとりの午後"), (2, "solo", "2", "hakoniwa_2", "放課後の寄り道"),
            (3, "duo", "1,2", "hakoniwa_3", "ふたりの約束"), (4, "solo", "3", "hakoniwa_4", "朝のひととき"),
        };

        // The talks' script files (ScriptDataLoader: one line a message, "chara id,face id,message"): a script's members one line each;
        // default_N.txt, the talk of the hall's own character N.
        public const string TalkFolder = "/data/milkhall/talk/";
        static readonly string[] Lines = { "今日はどこに行こうか？", "ミルクホールでひと休みしよう。", "また一緒に来ようね。" };

        public static byte[] TalkFile(string name)
        {
            var script = Scripts.FirstOrDefault(t => t.file == name);
            var members = script.file != null ? script.members.Split(',').Select(int.Parse).ToArray()
                : name.StartsWith("default_") && int.TryParse(name.Substring(8).Replace(".txt", ""), out int chara) ? new[] { chara } : null;
            if (members == null) return null;
            var text = string.Join("\n", members.Select((id, i) => id + ",1," + Lines[i % Lines.Length]));
            return System.Text.Encoding.UTF8.GetBytes(text);
        }

        // What the hall keeps for a player: outings left, the outing under way, the talks read.
        public sealed class State
        {
            public int RestCount = MaxCount;
            public int Recoveries = MaxRecoveries;
            public string Rank = "";
            public DateTime? Start, Finish, BaseFinish;
            public DateTime Shuffle = DateTime.Now;
            public (string rank, int need, int gems)? Bonus;   // an outing ended, its reward not yet shown
            public HashSet<int> Read = new HashSet<int>();
        }

        static readonly ConditionalWeakTable<Player, State> States = new ConditionalWeakTable<Player, State>();
        public static State Of(Player p) { return States.GetValue(p, _ => new State()); }
    }

    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject MilkHallApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "hakoniwa/home": return HallTop(p, true);
                case "hakoniwa/info": return HallTop(p, false);
                case "hakoniwa/play": return HallPlay(p);
                case "hakoniwa/recover_count": return HallRecoverCount(p, request);
                case "hakoniwa/finish_force": return HallFinishForce(p, request);
                case "hakoniwa/talk_list": return HallTalkList(p, request.GetInt("chara_id", 1));
                case "hakoniwa/talk_finish":
                    MilkHall.Of(p).Read.Add(request.GetInt("m_script_id"));
                    return Ok(WithCommon(p, new JsonObject()));   // TalkController reads nothing of it
            }
            return null;
        }

        // The admin route's milk hall: outings and recoveries left set; answered with the outing's rank and the talks read.
        static void SetHall(Player p, JsonObject change)
        {
            var s = MilkHall.Of(p);
            if (change["rest_count"] != null) s.RestCount = (int)change["rest_count"];
            if (change["recoveries"] != null) s.Recoveries = (int)change["recoveries"];
        }

        static JsonObject HallAdminJson(Player p)
        {
            var s = MilkHall.Of(p);
            return new JsonObject
            {
                ["rest_count"] = s.RestCount, ["recoveries"] = s.Recoveries, ["rank"] = s.Rank, ["playing"] = s.Finish != null,
                ["read"] = new JsonArray(s.Read.OrderBy(id => id).Select(id => (JsonNode)id).ToArray()),
            };
        }

        static int HallScore(Player p, Decks.Deck d)
        {
            return d.Members.Select(n => p.Cards.FirstOrDefault(c => c.CardNumber == n)).Where(c => c != null)
                .Sum(c => (Cards.Find(c.MCardId)?.MinParams.Sum() ?? 0) + c.AddParams.Sum());
        }

        // MilkHallTopDto (home) or MilkHallDeckListDto (info): an ended outing gives its rank's reward once.
        JsonObject HallTop(Player p, bool home)
        {
            var s = MilkHall.Of(p);
            if (s.Finish != null && s.Finish <= DateTime.Now)
            {
                s.Bonus = MilkHall.Ranks.First(r => r.rank == s.Rank);
                Give(p, Rules.GemItemId, s.Bonus.Value.gems);
                s.Start = s.Finish = s.BaseFinish = null;
                s.Shuffle = DateTime.Now;
            }
            var data = WithCommon(p, new JsonObject());
            var hall = new JsonObject
            {
                ["m_hakoniwa_id"] = MilkHall.HallId, ["rank"] = s.Rank,
                ["play_start_date"] = s.Start == null ? "" : DateText(s.Start.Value),
                ["finish_date"] = s.Finish == null ? "" : DateText(s.Finish.Value),
                ["base_finish_date"] = s.BaseFinish == null ? "" : DateText(s.BaseFinish.Value),
                ["shuffle_date"] = DateText(s.Shuffle),
                ["rest_count"] = s.RestCount, ["max_count"] = MilkHall.MaxCount,
                ["hakoniwa_time"] = new JsonObject
                {
                    ["rest_count"] = 1, ["max_count"] = 1,
                    ["cost_list"] = new JsonArray(new JsonObject { ["cost_id"] = Rules.GemItemId, ["effect"] = 0, ["cost_count"] = MilkHall.FinishGems, ["cost_type"] = 0 }),
                },
                ["hakoniwa_count"] = new JsonObject
                {
                    ["rest_count"] = s.Recoveries, ["max_count"] = MilkHall.MaxRecoveries,
                    ["cost_list"] = new JsonArray(new JsonObject { ["cost_id"] = MilkHall.CountItemId, ["effect"] = MilkHall.CountItemEffect, ["cost_count"] = 1, ["cost_type"] = 1 }),
                },
            };
            data["hakoniwa"] = hall;
            data["deck_list"] = new JsonArray(p.Decks.Of("hakoniwa").Select(d => (JsonNode)new JsonObject
            {
                ["group_id"] = d.Number, ["group_name"] = d.Name,
                ["members"] = new JsonArray(d.Members.Select(n => n == 0 ? null : (JsonNode)new JsonObject { ["card_number"] = n }).ToArray()),
            }).ToArray());
            if (home && s.Bonus != null)
            {
                var b = s.Bonus.Value;
                data["bonus"] = new JsonObject
                {
                    ["m_hakoniwa_rank_bonus_id"] = Array.FindIndex(MilkHall.Ranks, r => r.rank == b.rank) + 1, ["m_hakoniwa_id"] = MilkHall.HallId,
                    ["rank"] = b.rank, ["give_type"] = "item", ["give_id"] = Rules.GemItemId, ["give_count"] = b.gems, ["rate"] = 10000,
                };
                s.Bonus = null;
                data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            }
            return Ok(data);
        }

        // An outing with the full groups of the hakoniwa deck: its rank from their parameters.
        JsonObject HallPlay(Player p)
        {
            var s = MilkHall.Of(p);
            var full = p.Decks.Of("hakoniwa").Where(d => !d.Members.Contains(0)).ToList();
            if (s.Finish != null) return Error(1200, "おでかけ中です。");
            if (s.RestCount <= 0) return Error(1200, "おでかけできる回数がありません。");
            if (full.Count == 0) return Error(1200, "メンバーが揃っていません。");
            int score = full.Sum(d => HallScore(p, d));
            s.Rank = MilkHall.Ranks.Last(r => r.need <= score).rank;
            s.RestCount--;
            s.Start = DateTime.Now;
            s.Finish = s.BaseFinish = s.Start + MilkHall.PlayTime;
            s.Shuffle = s.Start.Value;
            return HallTop(p, true);
        }

        // cost_id's items for count outings back, while recoveries are left today.
        JsonObject HallRecoverCount(Player p, ApiRequest request)
        {
            var s = MilkHall.Of(p);
            int use = request.GetInt("item_count", 1);
            if (s.Recoveries <= 0 || s.RestCount >= MilkHall.MaxCount) return Error(1200, "これ以上回復できません。");
            if (p.Items.GetValueOrDefault(MilkHall.CountItemId) < use) return Error(1200, "アイテムが足りません。");
            p.Items[MilkHall.CountItemId] -= use;
            s.Recoveries--;
            s.RestCount = Math.Min(MilkHall.MaxCount, s.RestCount + use * MilkHall.CountItemEffect);
            var answer = HallTop(p, true);
            answer["data"]["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return answer;
        }

        // Ends the outing under way at once, for gems.
        JsonObject HallFinishForce(Player p, ApiRequest request)
        {
            var s = MilkHall.Of(p);
            if (s.Finish == null) return Error(1200, "おでかけ中ではありません。");
            if (request.Get("cost_type") != "gem") return Error(1200, "未対応の支払いです。");
            if (p.Items.GetValueOrDefault(Rules.GemItemId) < MilkHall.FinishGems) return Error(1200, "ジェムが足りません。");
            p.Items[Rules.GemItemId] -= MilkHall.FinishGems;
            s.Finish = DateTime.Now;
            return HallTop(p, true);
        }

        // MilkHallTalkListDto: the chara's talks and whether each is read, and all the hall's read so far.
        JsonObject HallTalkList(Player p, int charaId)
        {
            var s = MilkHall.Of(p);
            var data = WithCommon(p, new JsonObject());
            data["hakoniwa_talk_status"] = new JsonObject { ["current"] = MilkHall.Scripts.Count(t => s.Read.Contains(t.id)), ["max"] = MilkHall.Scripts.Length };
            data["chara_hakoniwa_talk_list"] = new JsonArray(MilkHall.Scripts.Where(t => t.members.Split(',').Contains(charaId.ToString()))
                .Select(t => (JsonNode)new JsonObject { ["m_hakoniwa_script_id"] = t.id, ["read_flag"] = s.Read.Contains(t.id), ["name"] = t.name, ["m_chara_id"] = charaId }).ToArray());
            return Ok(data);
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> MilkHallRows(Player p)
        {
            for (int i = 0; i < MilkHall.Ranks.Length; i++)
            {
                var r = MilkHall.Ranks[i];
                yield return ("m_hakoniwa_rank", Row(("m_hakoniwa_rank_id", i + 1), ("m_hakoniwa_id", MilkHall.HallId), ("rank", r.rank),
                    ("need_score", r.need), ("start_date", ""), ("end_date", "")));
                yield return ("m_hakoniwa_rank_bonus", Row(("m_hakoniwa_rank_bonus_id", i + 1), ("m_hakoniwa_id", MilkHall.HallId), ("rank", r.rank),
                    ("give_type", "item"), ("give_id", Rules.GemItemId), ("give_count", r.gems), ("rate", 10000)));
            }
            foreach (var t in MilkHall.Scripts)
                yield return ("m_hakoniwa_script", Row(("m_hakoniwa_script_id", t.id), ("m_hakoniwa_id", MilkHall.HallId), ("talk_type", t.type),
                    ("talk_member", t.members), ("script_file_name", t.file)));
            yield return ("m_item", Row(("m_item_id", MilkHall.CountItemId), ("item_category", "others"), ("item_type", "hakoniwa_count"), ("event_type", ""),
                ("item_name", "おでかけチケット"), ("description", ""), ("effect", MilkHall.CountItemEffect), ("link_name", ""), ("link_scheme", "")));
        }
    }
}
