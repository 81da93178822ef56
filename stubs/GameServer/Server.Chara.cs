// Stand-in for the game's API and download server: the answers for the home character, the character list and detail, and dress-up.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject CharaApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                // Both stand until the character area's answers: the character detail, as Home tells of the home character, with its album lists.
                case "chara/detail": return Ok(CharaDetailForAlbums(p, request.GetInt("m_chara_id")));
                // The menu, the way to the movie album: no friend requests or titles to tell of here.
                case "menu/list": return Ok(WithCommon(p, new JsonObject { ["menu_status"] = new JsonObject { ["is_friend_notice"] = false, ["is_glory_notice"] = false } }));
            }
            return null;
        }

        // The album lists of a character (illustrations, voices, cards), written by the albums' answers.
        partial void AlbumLists(Player p, int chara, JsonObject charaAlbum);

        JsonObject CharaDetailForAlbums(Player p, int chara)
        {
            var data = WithCommon(p, new JsonObject());
            data["m_chara_id"] = chara;
            data["chara_intimacy"] = new JsonObject
            {
                ["intimacy"] = new JsonObject { ["current"] = 1, ["max"] = 10 },
                ["intimacy_exp"] = new JsonObject { ["current"] = 0, ["progress"] = 0, ["max"] = 100 },
            };
            data["home_chara"] = new JsonObject { ["m_chara_id"] = chara, ["m_costume_id"] = p.HomeCostumeId, ["home_voice_list"] = new JsonArray(), ["is_display_fullscreen_mode"] = false };
            data["home_status"] = new JsonObject { ["home_m_chara_id"] = p.HomeCharaId };
            var charaAlbum = new JsonObject { ["m_chara_id"] = chara, ["illust"] = new JsonArray(), ["voice"] = new JsonArray(), ["card"] = new JsonArray() };
            AlbumLists(p, chara, charaAlbum);
            data["album"] = new JsonObject
            {
                ["common_album"] = new JsonObject { ["dress"] = new JsonObject { ["background"] = new JsonArray(), ["bgm"] = new JsonArray() } },
                ["chara_album"] = charaAlbum,
            };
            data["used"] = new JsonObject { ["m_background_id"] = p.BackgroundId, ["m_bgm_id"] = p.BgmId, ["m_costume_id"] = p.HomeCostumeId };
            return data;
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> CharaRows(Player p)
        {
            yield break;
        }
    }
}
