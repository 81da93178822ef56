// Stand-in for the game's API and download server: the answers for the gacha screens (GachaTop, GachaPlay, GachaResult).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // The GachaSeries tabs; the client reads each key of the list (an empty one shows no tab).
        static readonly string[] GachaTabs = { "events", "gem", "birthday", "point", "beginner" };

        const int CostInfoNotMatched = 3601;   // AppErrorCode.CostInfoNotMatchedError

        // The call's answer, or null when it is not one of this area's.
        JsonObject GachaApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "gacha/list": return Ok(GachaList(p));
                case "gacha/play": return GachaPlay(p, request);
            }
            return null;
        }

        // The listed gachas by tab, one series a carousel page, each with its draws.
        JsonObject GachaList(Player p)
        {
            var list = new JsonObject();
            foreach (var tab in GachaTabs)
            {
                var series = new JsonArray();
                foreach (var group in Gachas.All.Where(g => g.Tab == tab).GroupBy(g => g.SeriesId))
                    series.Add(new JsonObject
                    {
                        ["m_gacha_series_id"] = group.Key,
                        ["name"] = Gachas.SeriesNames[group.Key],
                        ["end_date"] = "9999-12-31 23:59:59",   // no end
                        ["remaining_seconds"] = -1,
                        ["gacha"] = new JsonArray(group.Select(g => (JsonNode)GachaDetail(g)).ToArray()),
                    });
                list[tab] = series;
            }
            var data = WithCommon(p, new JsonObject());
            data["gacha_list"] = list;
            return data;
        }

        static JsonObject GachaDetail(Gachas.Gacha g)
        {
            // Each card of the lineup is drawn alike: a rarity's rate is its share of the lineup, in percent.
            Func<string, int> rate = rare => g.Lineup.Count(id => Cards.Find(id).Rare == rare) * 100 / g.Lineup.Length;
            return new JsonObject
            {
                ["m_gacha_id"] = g.Id,
                ["balloon_description"] = "",
                ["cost_type"] = g.CostType,
                ["cost_item_id"] = g.CostItemId,
                ["cost_item_count"] = g.CostItemCount,
                ["ssr_rate"] = rate("SSR"),
                ["sr_rate"] = rate("SR"),
                ["r_rate"] = rate("R"),
                ["n_rate"] = rate("N"),
                ["drop_count"] = g.DropCount,
                ["drop_count_settle"] = 0,
                ["daily_limit"] = 0,
                ["total_limit"] = 0,
                ["is_enable"] = true,
            };
        }

        // A draw: the tutorial's free gacha gives each card of its lineup once, the others drop_count cards drawn
        // from their lineup, for their cost (gems or the ticket). The drawn cards join the player's cards (and the
        // client's card list, through player_update); the tutorial moves past its first gacha. Past the card box's
        // size the answer's popup says so (the result screen offers to convert cards).
        JsonObject GachaPlay(Player p, ApiRequest request)
        {
            var gacha = Gachas.Find(request.GetInt("m_gacha_id"));
            if (gacha == null) return Error(1300, "未対応のガチャです: " + request.Get("m_gacha_id"));
            if (gacha.Id == Gachas.TutorialGachaId && p.TutorialStep != Tutorials.FirstGacha)
                return Error(1300, "チュートリアルのガチャは一度だけ引けます。");
            if (Held(p, gacha.CostItemId) < gacha.CostItemCount) return Error(CostInfoNotMatched, "アイテムが足りません。");
            if (gacha.CostItemCount > 0) Give(p, gacha.CostItemId, -gacha.CostItemCount);

            var drawn = gacha.Id == Gachas.TutorialGachaId ? gacha.Lineup
                : Enumerable.Range(0, gacha.DropCount).Select(_ => gacha.Lineup[Random.Shared.Next(gacha.Lineup.Length)]).ToArray();
            var drops = new JsonArray();
            foreach (var id in drawn)
            {
                var card = new OwnedCard { CardNumber = ++p.LastCardNumber, MCardId = id, New = !p.Cards.Any(c => c.MCardId == id) };
                p.Cards.Add(card);
                drops.Add(CardJson(card));
            }
            if (p.TutorialStep == Tutorials.FirstGacha) p.TutorialStep = Tutorials.Next(p.TutorialStep);

            var popups = new JsonArray();
            if (p.Cards.Count > p.CardLimit)
                popups.Add(new JsonObject
                {
                    ["popup_type"] = 0,   // small
                    ["title"] = "カードの所持上限",
                    ["contents"] = "カードの所持数が上限(" + p.CardLimit + "枚)を超えています(" + p.Cards.Count + "枚)。不要なカードを変換してください。",
                    ["bottom_buttons"] = new JsonArray(new JsonObject { ["name"] = "閉じる", ["url_scheme"] = "", ["display"] = 0 }),
                });

            var data = WithCommon(p, new JsonObject());
            data["gacha"] = new JsonObject
            {
                ["m_gacha_id"] = gacha.Id,
                ["m_gacha_series_id"] = gacha.SeriesId,
                ["cost_type"] = gacha.CostType,
                ["cost_item_id"] = gacha.CostItemId,
                ["cost_item_count"] = gacha.CostItemCount,
            };
            data["drop_list"] = drops;
            data["popup_list"] = popups;
            data["player_update"] = new JsonObject
            {
                ["card_list_update"] = drops.DeepClone(),
                ["item_list_update"] = ItemList(p),
            };
            return Ok(data);
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read: the gacha ticket (the ticket popup names it even when none is held;
        // a held one has its row with the held items) and the line each SSR card's character says when drawn.
        static IEnumerable<(string table, Dictionary<string, object> row)> GachaRows(Player p)
        {
            if (!p.Items.ContainsKey(Gachas.TicketItemId))
                yield return ("m_item", Row(("m_item_id", Gachas.TicketItemId), ("item_category", "others"), ("item_type", "ticket"),
                    ("event_type", ""), ("item_name", "アイテム" + Gachas.TicketItemId), ("description", ""), ("effect", 0), ("link_name", ""), ("link_scheme", "")));
            foreach (var chara in Cards.All.Where(c => c.Rare == "SSR").Select(c => c.CharaId).Distinct())
                yield return ("m_client_voice", Row(("m_client_voice_id", 4000 + chara), ("m_chara_id", chara), ("category_type", "gacha"),
                    ("comment", "よろしくね。"), ("voice_file_name", "gacha_" + chara)));
        }
    }
}
