// Stand-in for the game's API and download server: the answers for the home character, the character list and detail, and dress-up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The rules of the characters' bond, voices and costumes.
    public static class Charas
    {
        public const int MaxIntimacy = 10;       // the highest bond level
        public const int IntimacyPerTouch = 30;  // a touch at Home
        public const int TouchesPerDay = 3;      // bond gains a day from touches
        public const int BonusGems = 10;         // each bond level from 2 up gives gems (m_chara_intimacy_bonus)

        // The experience from a bond level to the next.
        public static int NeedExp(int level) { return level * 50; }

        // The level a character's experience reaches, and the experience past that level.
        public static (int level, int exp) Level(int totalExp)
        {
            int level = 1;
            while (level < MaxIntimacy && totalExp >= NeedExp(level)) totalExp -= NeedExp(level++);
            return (level, level == MaxIntimacy ? 0 : totalExp);
        }

        public static int Progress(int level, int exp) { return level == MaxIntimacy ? 100 : exp * 100 / NeedExp(level); }

        // Every character the master rows name.
        public static IEnumerable<int> All(Player p) { return new SortedSet<int>(Cards.All.Select(c => c.CharaId)) { p.HomeCharaId }; }

        // The characters a player has: those of the cards held and the home character.
        public static List<int> Held(Player p) { return new SortedSet<int>(p.Cards.Select(c => c.MCardId).Select(id => Cards.Find(id)?.CharaId ?? 0).Where(id => id > 0)) { p.HomeCharaId }.ToList(); }

        // Each character's first costume, which every player has: costume 1 for character 1, 800 + the character's id for the others.
        public static int FirstCostume(int chara) { return chara == 1 ? 1 : 800 + chara; }

        // Character 1's other costumes: one given (admin route: costumes), one from card 8001's training board.
        public const int SummerCostume = 811;
        public const int FestivalCostume = 812;
        public const int FestivalCard = 8001;

        public static IEnumerable<(int id, string name)> Costumes(int chara)
        {
            yield return (FirstCostume(chara), "いつもの服");
            if (chara != 1) yield break;
            yield return (SummerCostume, "夏の制服");
            yield return (FestivalCostume, "晴れ着");
        }

        public static bool Owns(Player p, int chara, int costume)
        {
            return Costumes(chara).Any(c => c.id == costume) && (costume == FirstCostume(chara) || p.Costumes.Contains(costume));
        }

        public static int Wearing(Player p, int chara) { return p.CharaCostumes.TryGetValue(chara, out int c) ? c : FirstCostume(chara); }

        // The Live2D model of a costume; its first two letters name the character's folder, as the client reads them.
        public static string Model(int chara, int costume) { return chara.ToString("00") + "_" + costume + ".model.json"; }

        // A character's home voices: m_voice_id, comment; the last is the day's greeting, played once a day.
        public static (int id, string comment)[] Voices(int chara)
        {
            return new[] { (8000 + chara * 10 + 1, "おかえりなさい！"), (8000 + chara * 10 + 2, "今日もいっしょにがんばろうね。"), (Greeting(chara), "今日も来てくれたんだね！") };
        }

        public static int Greeting(int chara) { return 8000 + chara * 10 + 3; }

        public static string Motion(int chara, int voice, int costume) { return chara.ToString("00") + (voice % 10).ToString("00") + "_" + costume + ".mtn"; }
    }

    // The Live2D files of the costumes' models (/img/live2d/XX/moc/, /img/live2d/XX/mtn/): the model json, a moc, its physics and motions.
    public static class Live2DFiles
    {
        public static byte[] Get(string path)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (path.Contains("/moc/") && name.EndsWith(".model.json"))
            {
                string model = name.Substring(0, name.Length - ".model.json".Length);
                return Encoding.UTF8.GetBytes(new JsonObject
                {
                    ["name"] = model,
                    ["model"] = model + ".moc",
                    ["textures"] = new JsonArray(model + "img/texture_00.png"),
                    ["physics"] = model + ".physics.json",
                    ["motions"] = new JsonObject { ["idol"] = new JsonArray(name.Substring(0, 2) + "00_idle.mtn") },
                }.ToJsonString());
            }
            if (path.Contains("/moc/") && name.EndsWith(".moc")) return Encoding.ASCII.GetBytes("moc");
            if (path.Contains("/moc/") && name.EndsWith(".physics.json")) return Encoding.UTF8.GetBytes("{}");
            // A motion of one second: the head turns and comes back.
            if (path.Contains("/mtn/") && name.EndsWith(".mtn")) return Encoding.UTF8.GetBytes("$fps=30\nPARAM_ANGLE_X=" + string.Join(",", Enumerable.Range(0, 30).Select(i => (15 - Math.Abs(15 - i)).ToString())) + "\n");
            return null;
        }
    }

    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject CharaApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "chara/intimacy_home": return IntimacyHome(p, request);
                // The once-a-day greeting has played: it is left out of the voices until tomorrow.
                case "chara/play_home_voice": p.GreetedDay = DateTime.Today; return Ok(WithCommon(p, new JsonObject()));
                case "chara/list": return CharaList(p);
                case "chara/detail": return CharaDetail(p, request);
                case "chara/home_set": return CharaHomeSet(p, request);
                case "dress/edit": return DressEdit(p, request);
            }
            return null;
        }

        // The bond gains from touches left today.
        static int RestIntimacyGets(Player p)
        {
            if (p.IntimacyDay != DateTime.Today) { p.IntimacyDay = DateTime.Today; p.IntimacyGets = 0; }
            return Charas.TouchesPerDay - p.IntimacyGets;
        }

        // A character as Home, the detail and dress-up show it: its costume and voices.
        static JsonObject HomeCharaJson(Player p, int chara)
        {
            return new JsonObject
            {
                ["m_chara_id"] = chara,
                ["m_costume_id"] = Charas.Wearing(p, chara),
                ["home_voice_list"] = new JsonArray(Charas.Voices(chara).Where(v => v.id != Charas.Greeting(chara) || p.GreetedDay != DateTime.Today)
                    .Select(v => (JsonNode)new JsonObject
                    {
                        ["m_voice_id"] = v.id, ["priority"] = 0, ["once_by_day_flag"] = v.id == Charas.Greeting(chara), ["condition_home_costume_id"] = 0, ["fullscreen_only_flag"] = false,
                    }).ToArray()),
                ["is_display_fullscreen_mode"] = false,
            };
        }

        // The bond's level and the experience towards the next.
        static JsonObject IntimacyJson(Player p, int chara)
        {
            p.IntimacyExp.TryGetValue(chara, out int total);
            var (level, exp) = Charas.Level(total);
            return new JsonObject
            {
                ["intimacy"] = new JsonObject { ["current"] = level, ["max"] = Charas.MaxIntimacy },
                ["intimacy_exp"] = new JsonObject { ["current"] = exp, ["progress"] = Charas.Progress(level, exp), ["max"] = level == Charas.MaxIntimacy ? 0 : Charas.NeedExp(level) },
            };
        }

        // A touch at Home: the bond grows while today's gains last; a level reached gives its bonus gems.
        JsonObject IntimacyHome(Player p, ApiRequest request)
        {
            int chara = request.GetInt("m_chara_id");
            if (chara != p.HomeCharaId || RestIntimacyGets(p) <= 0) return Error(1200, "本日の親密度は上がりません。"); // VCATErrorCode.DataMismatch
            p.IntimacyGets++;
            p.IntimacyExp.TryGetValue(chara, out int total);
            var before = Charas.Level(total);
            var after = Charas.Level(total + Charas.IntimacyPerTouch);
            int add = after.level == Charas.MaxIntimacy && before.level == Charas.MaxIntimacy ? 0 : Charas.IntimacyPerTouch;
            p.IntimacyExp[chara] = total + add;

            var data = WithCommon(p, new JsonObject());
            data["chara_intimacy"] = new JsonObject
            {
                ["m_chara_id"] = chara,
                ["intimacy"] = new JsonObject { ["before"] = before.level, ["after"] = after.level, ["max"] = Charas.MaxIntimacy },
                ["intimacy_exp"] = new JsonObject
                {
                    ["before"] = before.exp, ["after"] = after.exp, ["add"] = add,
                    ["before_progress"] = Charas.Progress(before.level, before.exp), ["after_progress"] = Charas.Progress(after.level, after.exp),
                    ["max"] = after.level == Charas.MaxIntimacy ? 0 : Charas.NeedExp(after.level),
                },
                ["rest_intimacy_get_count"] = RestIntimacyGets(p),
            };
            int levels = after.level - before.level;
            if (levels > 0)
            {
                Give(p, Rules.GemItemId, levels * Charas.BonusGems);
                data["get_intimacy_bonus_list"] = new JsonObject { ["give_type"] = "item", ["give_id"] = Rules.GemItemId, ["give_count"] = levels * Charas.BonusGems };
                data["player_update"] = new JsonObject { ["item_list_update"] = ItemList(p) };
            }
            return Ok(data);
        }

        JsonObject CharaList(Player p)
        {
            var data = WithCommon(p, new JsonObject());
            data["chara_list"] = new JsonArray(Charas.Held(p).Select(c => (JsonNode)new JsonObject
            {
                ["m_chara_id"] = c, ["intimacy"] = Charas.Level(p.IntimacyExp.TryGetValue(c, out int e) ? e : 0).level,
            }).ToArray());
            data["home_status"] = new JsonObject { ["home_m_chara_id"] = p.HomeCharaId };
            return Ok(data);
        }

        // The album lists of a character (illustrations, voices, cards), written by the albums' answers.
        partial void AlbumLists(Player p, int chara, JsonObject charaAlbum);

        // A character's bond, home look and dress-up lists (chara/detail; the albums read the same answer).
        JsonObject CharaDetail(Player p, ApiRequest request)
        {
            int chara = request.GetInt("m_chara_id");
            if (!Charas.All(p).Contains(chara)) return Error(1200, "キャラクターが見つかりません。"); // VCATErrorCode.DataMismatch
            var data = WithCommon(p, new JsonObject());
            data["m_chara_id"] = chara;
            data["chara_intimacy"] = IntimacyJson(p, chara);
            data["home_chara"] = HomeCharaJson(p, chara);
            data["home_status"] = new JsonObject { ["home_m_chara_id"] = p.HomeCharaId };
            var charaAlbum = new JsonObject
            {
                ["m_chara_id"] = chara,
                ["dress"] = new JsonObject
                {
                    ["costume"] = new JsonArray(Charas.Costumes(chara).Where(c => Charas.Owns(p, chara, c.id))
                        .Select(c => (JsonNode)new JsonObject { ["m_costume_id"] = c.id, ["read_flag"] = true }).ToArray()),
                },
                ["illust"] = new JsonArray(), ["voice"] = new JsonArray(), ["card"] = new JsonArray(),
            };
            AlbumLists(p, chara, charaAlbum);
            data["album"] = new JsonObject
            {
                ["common_album"] = new JsonObject
                {
                    ["dress"] = new JsonObject
                    {
                        ["background"] = new JsonArray(new JsonObject { ["m_background_id"] = p.BackgroundId, ["read_flag"] = true }),
                        ["bgm"] = new JsonArray(new JsonObject { ["m_bgm_id"] = p.BgmId, ["read_flag"] = true }),
                    },
                },
                ["chara_album"] = charaAlbum,
            };
            data["used"] = new JsonObject { ["m_background_id"] = p.BackgroundId, ["m_bgm_id"] = p.BgmId, ["m_costume_id"] = Charas.Wearing(p, chara) };
            return Ok(data);
        }

        // Sets a held character as the home character (0: back to the first character held).
        JsonObject CharaHomeSet(Player p, ApiRequest request)
        {
            int chara = request.GetInt("m_chara_id");
            if (chara == 0) chara = Charas.Held(p)[0];
            if (!Charas.Held(p).Contains(chara)) return Error(1200, "所持していないキャラクターです。"); // VCATErrorCode.DataMismatch
            p.HomeCharaId = chara;
            p.HomeCostumeId = Charas.Wearing(p, chara);
            return Ok(WithCommon(p, new JsonObject()));
        }

        // Puts a held costume on its character: the "costume" value is "[m_chara_id,m_costume_id]".
        JsonObject DressEdit(Player p, ApiRequest request)
        {
            var pair = (request.Get("costume") ?? "").Trim('[', ']').Split(',');
            if (pair.Length != 2 || !int.TryParse(pair[0], out int chara) || !int.TryParse(pair[1], out int costume) || !Charas.Owns(p, chara, costume))
                return Error(1200, "所持していない衣装です。"); // VCATErrorCode.DataMismatch
            p.CharaCostumes[chara] = costume;
            if (chara == p.HomeCharaId) p.HomeCostumeId = costume;
            return Ok(WithCommon(p, new JsonObject()));
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read: every character's costumes with their models, home voices and their motions,
        // the bond levels' bonuses, and the training-board row by which card 8001 gives the festival costume.
        static IEnumerable<(string table, Dictionary<string, object> row)> CharaRows(Player p)
        {
            foreach (int chara in Charas.All(p))
            {
                foreach (var (id, name) in Charas.Costumes(chara))
                {
                    yield return ("m_costume", Row(("m_costume_id", id), ("m_chara_id", chara), ("body_mode_id", 1), ("state_mode_id", 1),
                        ("model_file_name", Charas.Model(chara, id)), ("description", name)));
                    yield return ("m_chara_costume", Row(("m_chara_id", chara), ("m_costume_id", id)));
                    foreach (var voice in Charas.Voices(chara))
                        yield return ("m_voice_motion", Row(("m_voice_motion_id", voice.id * 1000 + id), ("m_voice_id", voice.id), ("m_costume_id", id),
                            ("motion_file_name", Charas.Motion(chara, voice.id, id))));
                }
                foreach (var voice in Charas.Voices(chara))
                {
                    yield return ("m_voice", Row(("m_voice_id", voice.id), ("motion_id", voice.id), ("title", "ホームボイス" + voice.id % 10), ("comment", voice.comment),
                        ("voice_file_name", "home_" + voice.id), ("display_flag", 1), ("motion_file_name", Charas.Motion(chara, voice.id, Charas.FirstCostume(chara)))));
                    yield return ("m_chara_voice", Row(("m_chara_voice_id", voice.id), ("m_chara_id", chara), ("m_voice_id", voice.id)));
                }
                for (int level = 2; level <= Charas.MaxIntimacy; level++)
                    yield return ("m_chara_intimacy_bonus", Row(("m_chara_intimacy_bonus_id", chara * 100 + level), ("m_chara_id", chara), ("condition_intimacy", level),
                        ("give_type", "item"), ("give_id", Rules.GemItemId), ("give_count", Charas.BonusGems), ("description", "ジェム×" + Charas.BonusGems)));
            }
            yield return ("m_card_tree_bonus_each_card", Row(("m_card_tree_bonus_each_card_id", Charas.FestivalCard), ("m_card_id", Charas.FestivalCard),
                ("give_type", "costume"), ("give_id", Charas.FestivalCostume), ("give_count", 1), ("m_card_tree_pattern_node_release_condition_id", 0),
                ("card_level", 1), ("bonus_cost_id", 0), ("icon_file_name", ""), ("node_id", 0)));
        }
    }
}
