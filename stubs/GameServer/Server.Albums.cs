// Stand-in for the game's API and download server: the answers for the albums (cards, illustrations, voices, movies).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The album entries this server knows: each written into the master database; a player holds an entry by its id (Player.Illusts,
    // Voices, Movies; cards through Player.Cards).
    public static class Albums
    {
        public sealed class Illust { public int Id, CharaId; public string Description; }

        // Condition: the voice's m_chara_voice_condition type (VoiceConditionType name), null for a voice every player has; the client
        // explains a locked voice only when its condition has a value.
        public sealed class Voice { public int Id, CharaId; public string Title, Comment, Condition, ConditionValue, ConditionText; }

        public sealed class Movie { public int Id; public string Title; public bool Free; }

        public static readonly Illust[] Illusts =
        {
            new Illust { Id = 501, CharaId = 1, Description = "はじまりの朝" },
            new Illust { Id = 502, CharaId = 1, Description = "夕暮れの約束" },
            new Illust { Id = 503, CharaId = 1, Description = "星空の下で" },
        };

        public static readonly Voice[] Voices =
        {
            new Voice { Id = 501, CharaId = 1, Title = "おはよう", Comment = "おはよう、今日もよろしくね。" },
            new Voice { Id = 502, CharaId = 1, Title = "ないしょの話", Comment = "ここだけの話なんだけどね……", Condition = "intimacy", ConditionValue = "3", ConditionText = "絆ランク3で解放されます。" },
            new Voice { Id = 503, CharaId = 1, Title = "特別なひとこと", Comment = "来てくれてありがとう。", Condition = "none", ConditionValue = "0", ConditionText = "イベントの報酬で解放されます。" },
        };

        public static readonly Movie[] Movies =
        {
            new Movie { Id = 501, Title = "オープニング", Free = true },
            new Movie { Id = 502, Title = "第一章 エンディング" },
            new Movie { Id = 503, Title = "第二章 エンディング" },
        };

        public static string IllustFile(int id) { return "illust_" + id + ".png"; }
        public static string VoiceFile(int id) { return "voice_" + id; }
        public static string MovieFile(int id) { return "movie_" + id + ".mp4"; }
        // The Live2D motion a voice plays (its first two letters name the model's folder, as HomeCharacter reads them).
        public static string MotionFile(Voice v) { return v.CharaId.ToString("00") + "v" + v.Id + ".mtn"; }
    }

    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject AlbumApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "movie/list": return Ok(WithCommon(p, new JsonObject { ["movie_list"] = MovieList(p) }));
            }
            return null;
        }

        // The movies the player can watch: the free ones and those gained.
        static JsonArray MovieList(Player p)
        {
            return new JsonArray(Albums.Movies.Where(m => m.Free || p.Movies.Contains(m.Id))
                .Select(m => (JsonNode)new JsonObject { ["m_movie_id"] = m.Id }).ToArray());
        }

        // chara/detail's album lists (the albums read that answer: AlbumListApi is CharaDetailApi): the character's illustrations and
        // voices the player holds (a voice without a condition every player has), and one entry a card of the character held, its most
        // limit-broken copy. No call tells the server an entry was seen: each is new.
        partial void AlbumLists(Player p, int chara, JsonObject charaAlbum)
        {
            charaAlbum["illust"] = new JsonArray(Albums.Illusts.Where(i => i.CharaId == chara && p.Illusts.Contains(i.Id))
                .Select(i => (JsonNode)new JsonObject { ["m_illust_id"] = i.Id, ["read_flag"] = false }).ToArray());
            charaAlbum["voice"] = new JsonArray(Albums.Voices.Where(v => v.CharaId == chara && (v.Condition == null || p.Voices.Contains(v.Id)))
                .Select(v => (JsonNode)new JsonObject { ["m_voice_id"] = v.Id, ["m_chara_id"] = chara, ["read_flag"] = false }).ToArray());
            charaAlbum["card"] = new JsonArray(p.Cards.Where(c => Cards.Find(c.MCardId)?.CharaId == chara).GroupBy(c => c.MCardId)
                .Select(g => g.OrderByDescending(c => c.LimitBreak).First())
                .Select(c => { var card = CardJson(c); card["owned_flag"] = true; return (JsonNode)card; }).ToArray());
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read: the illustrations, the voices (with their characters, conditions and motions)
        // and the movies.
        static IEnumerable<(string table, Dictionary<string, object> row)> AlbumRows(Player p)
        {
            foreach (var i in Albums.Illusts)
                yield return ("m_illust", Row(("m_illust_id", i.Id), ("illust_file_name", Albums.IllustFile(i.Id)), ("description", i.Description)));
            foreach (var v in Albums.Voices)
            {
                yield return ("m_voice", Row(("m_voice_id", v.Id), ("motion_id", v.Id), ("title", v.Title), ("comment", v.Comment),
                    ("voice_file_name", Albums.VoiceFile(v.Id)), ("display_flag", 1), ("motion_file_name", Albums.MotionFile(v))));
                yield return ("m_chara_voice", Row(("m_chara_voice_id", v.Id), ("m_chara_id", v.CharaId), ("m_voice_id", v.Id)));
                if (v.Condition != null)
                    yield return ("m_chara_voice_condition", Row(("m_chara_voice_condition_id", v.Id), ("m_chara_voice_id", v.Id),
                        ("condition_type", v.Condition), ("condition_value", v.ConditionValue), ("description", v.ConditionText)));
                // A motion in each costume the character can wear (the home one, and those of the character area's rows): the voice plays in any.
                var costumes = new SortedSet<int>(CharaRows(p).Where(r => r.table == "m_costume" && (int)r.row["m_chara_id"] == v.CharaId).Select(r => (int)r.row["m_costume_id"]));
                if (v.CharaId == p.HomeCharaId) costumes.Add(p.HomeCostumeId);
                foreach (int costume in costumes)
                    yield return ("m_voice_motion", Row(("m_voice_motion_id", v.Id * 1000 + costume), ("m_voice_id", v.Id), ("m_costume_id", costume),
                        ("motion_file_name", Albums.MotionFile(v))));
            }
            foreach (var m in Albums.Movies)
                yield return ("m_movie", Row(("m_movie_id", m.Id), ("title", m.Title), ("movie_file_name", Albums.MovieFile(m.Id)),
                    ("local_file_flag", 0), ("free_flag", m.Free ? 1 : 0)));
        }
    }
}
