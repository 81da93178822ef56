// Stand-in for the game's API and download server: the master database it hands out, made from src/MasterData/master.sql with the rows a player's state refers to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.Data.Sqlite;

namespace GameServer
{
    public sealed partial class MasterDatabase
    {
        public sealed class Built
        {
            public string Token;  // the MD5 of the file, as the client checks it
            public byte[] Body;
        }

        readonly string _schema;
        readonly Dictionary<string, Built> _byToken = new Dictionary<string, Built>();

        public MasterDatabase(string schema) { _schema = schema; }

        public byte[] ByToken(string token)
        {
            lock (_byToken) return _byToken.TryGetValue(token, out var b) ? b.Body : null;
        }

        // The database for this player's state; the same state gives the same file and token.
        public Built For(Player p)
        {
            string path = Path.Combine(Path.GetTempPath(), "gameserver-master-" + Guid.NewGuid().ToString("N") + ".sqlite");
            try
            {
                using (var connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path, Pooling = false }.ToString()))
                {
                    connection.Open();
                    using (var schema = connection.CreateCommand())
                    {
                        schema.CommandText = _schema;
                        schema.ExecuteNonQuery();
                    }
                    using (var tx = connection.BeginTransaction())
                    {
                        foreach (var (table, row) in Rows(p)) Insert(connection, tx, table, row);
                        tx.Commit();
                    }
                }
                var built = new Built { Body = File.ReadAllBytes(path) };
                built.Token = Convert.ToHexString(MD5.HashData(built.Body)).ToLowerInvariant();
                lock (_byToken) _byToken[built.Token] = built;
                return built;
            }
            finally
            {
                File.Delete(path);
            }
        }

        static void Insert(SqliteConnection connection, SqliteTransaction tx, string table, Dictionary<string, object> row)
        {
            using (var command = connection.CreateCommand())
            {
                command.Transaction = tx;
                var names = row.Keys.ToList();
                command.CommandText = "INSERT INTO `" + table + "` (" + string.Join(", ", names.Select(n => "`" + n + "`"))
                    + ") VALUES (" + string.Join(", ", names.Select((n, i) => "$v" + i)) + ")";
                for (int i = 0; i < names.Count; i++) command.Parameters.AddWithValue("$v" + i, row[names[i]] ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }

        static Dictionary<string, object> Row(params (string column, object value)[] cells)
        {
            return cells.ToDictionary(c => c.column, c => c.value);
        }

        // The rows the player's state refers to: the home character, background and BGM,
        // the cards this server's gachas give (with their characters, rarities, parameters and skills), the items held and the daily login bonus's item, the player's rank, and the character's title call.
        static IEnumerable<(string table, Dictionary<string, object> row)> Rows(Player p)
        {
            int chara = p.HomeCharaId;
            // The home character and the characters of the cards this server knows, each with its profile.
            foreach (var id in new SortedSet<int>(Cards.All.Select(c => c.CharaId)) { chara })
            {
                yield return ("m_chara", Row(("m_chara_id", id), ("chara_group_type", "main"), ("chara_type", "main"),
                    ("chara_name", "キャラクター" + id), ("short_name", "キャラ" + id)));
                yield return ("m_chara_detail", Row(("m_chara_detail_id", id), ("m_chara_id", id),
                    ("display_m_card_id", Cards.All.FirstOrDefault(c => c.CharaId == id)?.Id ?? 0),
                    ("first_name", id.ToString()), ("last_name", "キャラクター"), ("ruby_first_name", id.ToString()), ("ruby_last_name", "きゃらくたー"),
                    ("chara_voice", ""), ("race", ""), ("age", ""), ("birthday", ""), ("height", ""), ("weight", ""), ("job", ""),
                    ("favorite", ""), ("dislikes", ""), ("description", ""), ("group_name", ""),
                    ("intro_chara_id_01", 0), ("intro_comment_01", ""), ("intro_chara_id_02", 0), ("intro_comment_02", ""),
                    ("intro_chara_id_03", 0), ("intro_comment_03", "")));
            }
            // The characters' costumes (the home character's among them): CharaRows.
            yield return ("m_background", Row(("m_background_id", p.BackgroundId), ("m_background_group_id", 1), ("name", "背景" + p.BackgroundId),
                ("background_file_name", "bg_" + p.BackgroundId + ".png"), ("description", "")));
            yield return ("m_background_group", Row(("m_background_group_id", 1), ("name", "背景"), ("background_file_name", "bg_" + p.BackgroundId + ".png")));
            yield return ("m_bgm", Row(("m_bgm_id", p.BgmId), ("bgm_file_name", "bgm_" + p.BgmId), ("image_file_name", "bgm_" + p.BgmId + ".png"),
                ("description", "BGM" + p.BgmId), ("play_length", "0:00"), ("free_flag", 1)));
            yield return ("m_client_voice", Row(("m_client_voice_id", chara), ("m_chara_id", chara), ("category_type", "title_call"),
                ("comment", ""), ("voice_file_name", "title_call_" + chara)));
            yield return ("m_player_rank", Row(("rank", p.Rank), ("need_exp", p.Rank * Rules.NeedExpPerRank), ("max_ap", Rules.MaxLp),
                ("max_bp", Rules.MaxSp), ("max_friend", 10 + p.Rank)));

            // The cards (each on the training board of Growth.TreeId): each with its rarity's row, its parameters (param id = card id, before any evolution),
            // its skill (skill id = card id) and its experience table (exp id = 1, shared).
            foreach (var r in Cards.Rarities)
                yield return ("m_card_rare", Row(("m_card_rare_id", Array.IndexOf(Cards.Rarities, r) + 1), ("rare", r.rare), ("base_price", r.price),
                    ("max_level", r.maxLevel), ("max_limit_break", r.maxLimitBreak)));
            for (int level = 1; level <= Cards.ExpLevels; level++)
                yield return ("m_card_exp", Row(("m_card_exp_id", level), ("card_exp_id", 1), ("card_level", level), ("need_exp", level * 100)));
            foreach (var c in Cards.All)
            {
                yield return ("m_card", Row(("m_card_id", c.Id), ("color", c.Color), ("card_name", c.Name), ("card_exp_id", 1),
                    ("m_chara_id", c.CharaId), ("m_card_skill_id", c.Id), ("rare", c.Rare), ("m_card_tree_id", Growth.TreeId),
                    ("specify_icon_type", "none"), ("awoken_change_flag", c.DressChange ? 1 : 0), ("m_card_param_id", c.Id),
                    ("specify_display_start_date", null), ("specify_display_end_date", null)));
                yield return ("m_card_param_detail", Row(("m_card_param_detail_id", c.Id), ("m_card_param_id", c.Id), ("evolve_count", 0),
                    ("min_params", string.Join(",", c.MinParams)), ("max_params", string.Join(",", c.MaxParams))));
                yield return ("m_card_skill", Row(("m_card_skill_id", c.Id), ("name", c.Name + "のスキル")));
                yield return ("m_card_skill_level", Row(("m_card_skill_level_id", c.Id), ("m_card_skill_id", c.Id), ("skill_level", 1),
                    ("skill_type", "attack_up"), ("color", c.Color), ("effect", 10), ("description", "攻撃力が10%上がる")));
            }

            // The story keys too: the tutorial's routine quest gives one after the master is handed out.
            var items = new SortedSet<int>(p.Items.Keys) { Rules.LoginBonusItemId, Stories.MainKeyItemId, Stories.SubKeyItemId };
            items.ExceptWith(GrowthItemIds);
            items.RemoveWhere(id => id >= 200 && id <= 299); // the card area's items: their rows are in CardRows
            items.RemoveWhere(id => id >= 700 && id <= 799); // the milk hall's items: their rows are in MilkHallRows
            items.RemoveWhere(id => id >= 950 && id <= 999); // the tower area's items: their rows are in TowerRows
            items.RemoveWhere(id => id >= 800 && id <= 849); // the quests' items: their rows are in QuestRows
            items.RemoveWhere(id => id >= 300 && id <= 499); // the menu, item, shop, friend and mission areas' items: their rows are in their files
            foreach (var id in items)
                yield return ("m_item", Row(("m_item_id", id), ("item_category", "others"),
                    ("item_type", id == Rules.LoginBonusItemId ? "point" : id == Rules.GemItemId ? "gem_reward" : "ticket"),
                    ("event_type", ""), ("item_name", id == Rules.LoginBonusItemId ? "コイン" : id == Rules.GemItemId ? "ジェム" : "アイテム" + id),
                    ("description", ""), ("effect", 0), ("link_name", ""), ("link_scheme", "")));

            for (int day = 1; day <= Rules.LoginBonusLoopDays; day++)
                yield return ("m_login_bonus_item", Row(("m_login_bonus_item_id", day), ("m_login_bonus_id", Rules.LoginBonusId), ("m_card_id", 0),
                    ("display_limit_break_flag", 0), ("m_chara_id", chara), ("clear_login_count", day), ("give_type", "item"),
                    ("give_id", Rules.LoginBonusItemId), ("give_count", day), ("voice_file_name", ""), ("chara_name", "キャラクター" + chara), ("comment", "")));

            // The rows of each screen area, written beside its answers.
            foreach (var row in GachaRows(p).Concat(CardRows(p)).Concat(GrowthRows(p)).Concat(DeckRows(p))
                .Concat(CharaRows(p)).Concat(AlbumRows(p)).Concat(StoryRows(p)).Concat(MilkHallRows(p))
                .Concat(QuestRows(p)).Concat(BattleRows(p)).Concat(EventRows(p)).Concat(TowerRows(p))
                .Concat(MenuRows(p)).Concat(ItemRows(p)).Concat(ShopRows(p)).Concat(FriendRows(p)).Concat(MissionRows(p))) yield return row;
        }
    }
}
