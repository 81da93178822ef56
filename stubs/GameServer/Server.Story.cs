// Stand-in for the game's API and download server: the answers for the stories (StorySelect, StoryPrepare, StoryPlay and the finish).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public static class Stories
    {
        public const int MainKeyItemId = 31;   // the client's key for the main stories
        public const int SubKeyItemId = 32;    // and for the character stories

        public sealed class Series { public int Id; public string Name; public int ConditionSeriesId; }
        public sealed class Stage { public int Id; public int SeriesId; public string Type; public int ConditionStageId; }
        public sealed class Route { public int Id; public int StageId; public int CharaId; public int ConditionIntimacy; public string Name; }
        public sealed class Story { public int Id; public int RouteId; public int Number; public string Title; public string Script; public bool Key; }

        public static readonly Series[] AllSeries =
        {
            new Series { Id = 1, Name = "第1章 はじまりの街" },
            new Series { Id = 2, Name = "第2章 海辺の約束", ConditionSeriesId = 1 },
        };
        public static readonly Stage[] Stages =
        {
            new Stage { Id = 1, SeriesId = 1, Type = "firstHalf" },
            new Stage { Id = 2, SeriesId = 1, Type = "secondHalf", ConditionStageId = 1 },
            new Stage { Id = 3, SeriesId = 2, Type = "firstHalf" },
            new Stage { Id = 4, SeriesId = 2, Type = "secondHalf", ConditionStageId = 3 },
        };
        public static readonly Route[] Routes =
        {
            new Route { Id = 1, StageId = 1, CharaId = 1, Name = "前編" },
            new Route { Id = 2, StageId = 2, CharaId = 2, ConditionIntimacy = 1, Name = "後編" },
            new Route { Id = 3, StageId = 3, CharaId = 3, Name = "前編" },
            new Route { Id = 4, StageId = 4, CharaId = 4, ConditionIntimacy = 1, Name = "後編" },
        };
        public static readonly Story[] Main =
        {
            new Story { Id = 1, RouteId = 1, Number = 1, Title = "出会いの朝", Script = "main_0001" },
            new Story { Id = 2, RouteId = 1, Number = 2, Title = "放課後の約束", Script = "main_0002" },
            new Story { Id = 3, RouteId = 2, Number = 1, Title = "月夜の誓い", Script = "main_0003" },
            // The tutorial's character story (CharaStorySelect): the second series' first story, opened with a key.
            new Story { Id = 4, RouteId = 3, Number = 1, Title = "海辺の風", Script = "main_0004", Key = true },
            new Story { Id = 5, RouteId = 4, Number = 1, Title = "潮騒の約束", Script = "main_0005" },
        };
        // Character stories: a route a character (m_sub_story_route_id = m_chara_id).
        public static readonly Story[] Sub =
        {
            new Story { Id = 51, RouteId = 1, Number = 1, Title = "ひみつの場所", Script = "sub_0051" },
            new Story { Id = 52, RouteId = 1, Number = 2, Title = "雨宿り", Script = "sub_0052" },
            new Story { Id = 53, RouteId = 2, Number = 1, Title = "はじめての歌", Script = "sub_0053" },
            new Story { Id = 54, RouteId = 4, Number = 1, Title = "月の庭", Script = "sub_0054" },
        };

        public static Story Find(Story[] list, int id) { return list.FirstOrDefault(s => s.Id == id); }

        // A story is open when it is the first of its route (and wants no key), opened with a key, or read.
        public static bool IsOpen(Player p, Story s)
        {
            return s.Number == 1 && !s.Key || p.OpenedStories.Contains(s.Id) || p.ReadStories.Contains(s.Id);
        }

        public static bool IsStageRead(Player p, int stageId)
        {
            return Main.Where(s => Routes.First(r => r.Id == s.RouteId).StageId == stageId).All(s => p.ReadStories.Contains(s.Id));
        }

        // The player's bond rank with a character: the first rank with a card of the character held (as home/info sends it), else none.
        public static int Intimacy(Player p, int charaId) { return IsCharaOpen(p, charaId) ? 1 : 0; }

        // A route opens when its stage's condition stage is read through and the character's intimacy is reached.
        public static bool IsRouteOpen(Player p, Route r)
        {
            var stage = Stages.First(s => s.Id == r.StageId);
            return (stage.ConditionStageId == 0 || IsStageRead(p, stage.ConditionStageId)) && Intimacy(p, r.CharaId) >= r.ConditionIntimacy;
        }

        // A series opens when the first story of its condition series (the prologue the tutorial reads) is read.
        public static bool IsSeriesOpen(Player p, Series s)
        {
            if (s.ConditionSeriesId == 0) return true;
            var stage = Stages.First(st => st.SeriesId == s.ConditionSeriesId);
            return p.ReadStories.Contains(Main.First(m => Routes.First(r => r.Id == m.RouteId).StageId == stage.Id && m.Number == 1).Id);
        }

        // A character's stories are offered while the player holds a card of that character.
        public static bool IsCharaOpen(Player p, int charaId) { return p.Cards.Any(c => Cards.Find(c.MCardId)?.CharaId == charaId); }
    }

    public sealed partial class Server
    {
        // MStoryStage.StageType and StoryRouteMainDto.ReleaseConditon's types go by their number in the answers.
        static readonly string[] StageTypes = { "prologue", "firstHalf", "secondHalf" };

        const int StoryNotOpen = 1200;   // VCATErrorCode.DataMismatch: the client asked for a story its player cannot have (the client checks first)

        // The call's answer, or null when it is not one of this area's.
        JsonObject StoryApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "story/list": return Ok(StoryList(p));
                case "story/main_open": return StoryOpen(p, Stories.Main, request.GetInt("m_story_id"), Stories.MainKeyItemId);
                case "story/roman_open": return StoryOpen(p, Stories.Sub, request.GetInt("m_sub_story_id"), Stories.SubKeyItemId);
                case "story/main_start": return StoryStart(p, Stories.Find(Stories.Main, request.GetInt("m_story_id")));
                case "story/roman_start": return StoryStart(p, Stories.Find(Stories.Sub, request.GetInt("m_sub_story_id")));
                case "story/main_finish": return StoryFinish(p, Stories.Find(Stories.Main, request.GetInt("m_story_id")));
                case "story/roman_finish": return StoryFinish(p, Stories.Find(Stories.Sub, request.GetInt("m_sub_story_id")));
                case "story/main_read_effect": return StoryReadEffect(p, request.Get("m_route_id_list"));
            }
            return null;
        }

        JsonObject StoryList(Player p)
        {
            var series = new JsonArray();
            foreach (var s in Stories.AllSeries)
            {
                var stages = new JsonArray();
                foreach (var st in Stories.Stages.Where(st => st.SeriesId == s.Id))
                {
                    var routes = new JsonArray();
                    foreach (var r in Stories.Routes.Where(r => r.StageId == st.Id))
                    {
                        var stageDone = st.ConditionStageId == 0 || Stories.IsStageRead(p, st.ConditionStageId);
                        routes.Add(new JsonObject
                        {
                            ["m_story_route_id"] = r.Id,
                            ["m_story_stage_id"] = st.Id,
                            ["m_chara_id"] = r.CharaId,
                            ["release_flag"] = Stories.IsRouteOpen(p, r),
                            ["is_release"] = Stories.IsRouteOpen(p, r),
                            ["is_release_effect"] = Stories.IsRouteOpen(p, r) && st.ConditionStageId != 0 && !p.SeenRouteEffects.Contains(r.Id),
                            ["badge_count"] = Badges(p, Stories.Main.Where(m => m.RouteId == r.Id)),
                            ["release_condition"] = new JsonArray(
                                new JsonObject { ["type"] = 0, ["is_clear"] = stageDone },
                                new JsonObject { ["type"] = 1, ["is_clear"] = Stories.Intimacy(p, r.CharaId) >= r.ConditionIntimacy }),
                            ["story_list"] = StoryArray(p, Stories.Main.Where(m => m.RouteId == r.Id)),
                        });
                    }
                    stages.Add(new JsonObject
                    {
                        ["m_story_stage_id"] = st.Id, ["release_flag"] = true, ["stage_type"] = Array.IndexOf(StageTypes, st.Type),
                        ["badge_count"] = Badges(p, Stories.Main.Where(m => Stories.Routes.First(r => r.Id == m.RouteId).StageId == st.Id)),
                        ["route_list"] = routes,
                    });
                }
                bool open = Stories.IsSeriesOpen(p, s);
                series.Add(new JsonObject
                {
                    ["m_story_series_id"] = s.Id, ["release_flag"] = open, ["unrelease_message"] = open ? "" : "COMING SOON",
                    ["badge_count"] = Badges(p, Stories.Main.Where(m => Stories.Stages.First(st => st.Id == Stories.Routes.First(r => r.Id == m.RouteId).StageId).SeriesId == s.Id)),
                    ["stage_list"] = stages,
                });
            }
            var charas = new JsonArray();
            foreach (var route in Stories.Sub.GroupBy(s => s.RouteId))
                charas.Add(new JsonObject
                {
                    ["m_sub_story_route_id"] = route.Key, ["m_chara_id"] = route.Key,
                    ["release_flag"] = Stories.IsCharaOpen(p, route.Key), ["is_release"] = Stories.IsCharaOpen(p, route.Key),
                    ["badge_count"] = Badges(p, route),
                    ["story_list"] = StoryArray(p, route),
                });
            var data = WithCommon(p, new JsonObject());
            data["story"] = new JsonObject
            {
                ["main"] = new JsonObject { ["badge_count"] = Badges(p, Stories.Main), ["series_list"] = series },
                ["sub"] = new JsonObject { ["badge_count"] = Badges(p, Stories.Sub), ["story_chara_list"] = charas },
                ["other"] = new JsonObject
                {
                    ["badge_count"] = 0,
                    ["card"] = new JsonObject { ["badge_count"] = 0, ["story_chara_list"] = new JsonArray() },
                    ["quest"] = new JsonObject { ["badge_count"] = 0, ["story_chara_list"] = new JsonArray() },
                },
                ["events"] = new JsonObject { ["badge_count"] = 0, ["event_list"] = new JsonArray() },
                ["campaign"] = new JsonObject { ["badge_count"] = 0, ["story_chara_list"] = new JsonArray() },
            };
            return data;
        }

        // The unread stories that are open.
        static int Badges(Player p, IEnumerable<Stories.Story> list)
        {
            return list.Count(s => Stories.IsOpen(p, s) && !p.ReadStories.Contains(s.Id));
        }

        static JsonArray StoryArray(Player p, IEnumerable<Stories.Story> list)
        {
            var array = new JsonArray();
            Stories.Story prev = null;
            foreach (var s in list.OrderBy(s => s.Number))
            {
                array.Add(new JsonObject
                {
                    ["m_story_id"] = s.Id,
                    ["full_voice_flag"] = false,
                    ["release_flag"] = Stories.IsOpen(p, s),
                    ["new_release_flag"] = false,
                    ["prev_story_release_flag"] = prev == null || Stories.IsOpen(p, prev),
                    ["read_flag"] = p.ReadStories.Contains(s.Id),
                    ["condition_description"] = "",
                });
                prev = s;
            }
            return array;
        }

        // Opening a story with a key: the story must follow an open one; the key is spent.
        JsonObject StoryOpen(Player p, Stories.Story[] list, int id, int keyItemId)
        {
            var s = Stories.Find(list, id);
            var prev = s == null ? null : list.FirstOrDefault(o => o.RouteId == s.RouteId && o.Number == s.Number - 1);
            if (s == null || prev != null && !Stories.IsOpen(p, prev)) return Error(StoryNotOpen, "このストーリーはまだ開放できません。");
            if (Held(p, keyItemId) < 1) return Error(StoryNotOpen, "鍵が足りません。");
            Give(p, keyItemId, -1);
            p.OpenedStories.Add(id);
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }

        // The second halves' opening effects seen (a JSON list of route ids): not played again.
        JsonObject StoryReadEffect(Player p, string routeIds)
        {
            foreach (var id in JsonNode.Parse(routeIds ?? "[]") as JsonArray ?? new JsonArray()) p.SeenRouteEffects.Add((int)id);
            return Ok(WithCommon(p, new JsonObject()));
        }

        JsonObject StoryStart(Player p, Stories.Story s)
        {
            if (s == null || !Stories.IsOpen(p, s)) return Error(StoryNotOpen, "このストーリーはまだ読めません。");
            return Ok(WithCommon(p, new JsonObject()));
        }

        // The finish marks the story read.
        JsonObject StoryFinish(Player p, Stories.Story s)
        {
            if (s == null || !Stories.IsOpen(p, s)) return Error(StoryNotOpen, "このストーリーはまだ読めません。");
            p.ReadStories.Add(s.Id);
            var data = WithCommon(p, new JsonObject());
            data["bonus_list"] = new JsonArray();
            return Ok(data);
        }

        // A scenario file (/story/NAME.xml) in the story loader's format: a background, BGM, lines of text with their
        // speakers and a balloon, a sound effect, a wait, and a choice whose answers jump to their own blocks.
        static byte[] StoryScenario(string path)
        {
            if (!path.StartsWith("/story/") || !path.EndsWith(".xml")) return null;
            string name = path.Substring("/story/".Length, path.Length - "/story/".Length - 4);
            var s = Stories.Main.Concat(Stories.Sub).FirstOrDefault(o => o.Script == name);
            if (s == null) return null;
            string xml =
                "<story><sheet number=\"1\">" +
                "<block label=\"s1.t1\">" +
                "<image name=\"bg_story_" + s.Id + ".png\"><act_fix far=\"BACKGROUND\"/></image>" +
                "<sound name=\"bgm_story.mp3\"><act_sound source=\"BGM\"/></sound>" +
                "<piece label=\"s1.t1.l1\"><text speaker=\"ナレーション\" message=\"" + s.Title + "。物語がはじまる。\"/></piece>" +
                "<piece label=\"s1.t1.l2\"><text speaker=\"キャラクター1\" message=\"おはよう、今日はどこへ行く？\"><act_balloon/></text>" +
                "<sound name=\"se_door.mp3\"><act_sound source=\"SE\"/></sound><act_sleep span=\"0.5\"/></piece>" +
                "<selector><choice text=\"海へ行く\" to_label=\"s1.t2\"/><choice text=\"街へ行く\" to_label=\"s1.t3\"/></selector>" +
                "</block>" +
                "<block label=\"s1.t2\"><piece label=\"s1.t2.l1\"><text speaker=\"キャラクター1\" message=\"海の風が気持ちいいね。\"/></piece>" +
                "<act_jump/></block>" +
                "<block label=\"s1.t3\"><piece label=\"s1.t3.l1\"><text speaker=\"キャラクター1\" message=\"街はにぎやかだね。\"/></piece>" +
                "<act_jump switch=\"END\"/></block>" +
                "</sheet></story>";
            return Encoding.UTF8.GetBytes(xml);
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> StoryRows(Player p)
        {
            foreach (var s in Stories.AllSeries)
                yield return ("m_story_series", Row(("m_story_series_id", s.Id), ("name", s.Name), ("condition_series_id", s.ConditionSeriesId)));
            foreach (var st in Stories.Stages)
                yield return ("m_story_stage", Row(("m_story_stage_id", st.Id), ("m_story_series_id", st.SeriesId), ("stage_type", st.Type),
                    ("name", st.Type == "firstHalf" ? "前編" : "後編"), ("condition_stage_id", st.ConditionStageId)));
            foreach (var r in Stories.Routes)
                yield return ("m_story_route", Row(("m_story_route_id", r.Id), ("m_story_stage_id", r.StageId), ("m_chara_id", r.CharaId),
                    ("condition_intimacy", r.ConditionIntimacy), ("name", r.Name)));
            foreach (var s in Stories.Main)
                yield return ("m_story", Row(("m_story_id", s.Id), ("m_story_route_id", s.RouteId), ("script_file_name", s.Script),
                    ("name", "第" + s.Number + "話"), ("title", s.Title), ("story_number", s.Number),
                    ("route_finish_flag", Stories.Main.Where(o => o.RouteId == s.RouteId).Max(o => o.Number) == s.Number ? 1 : 0), ("full_voice_flag", 0)));
            yield return ("m_sub_story_series", Row(("m_sub_story_series_id", 1), ("name", "キャラクターストーリー"), ("series_type", "roman")));
            foreach (var route in Stories.Sub.GroupBy(s => s.RouteId))
                yield return ("m_sub_story_route", Row(("m_sub_story_route_id", route.Key), ("m_sub_story_series_id", 1), ("name", "キャラクター" + route.Key),
                    ("m_chara_id", route.Key), ("m_fes_id", 0), ("condition_intimacy", 0), ("start_date", null), ("end_date", null)));
            foreach (var s in Stories.Sub)
                yield return ("m_sub_story", Row(("m_sub_story_id", s.Id), ("m_sub_story_route_id", s.RouteId), ("story_number", s.Number),
                    ("name", "第" + s.Number + "話"), ("title", s.Title), ("script_file_name", s.Script), ("use_key_flag", s.Number > 1 ? 1 : 0),
                    ("route_finish_flag", 0), ("condition_description", ""), ("full_voice_flag", 0)));
        }
    }
}
