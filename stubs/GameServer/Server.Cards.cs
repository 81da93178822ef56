// Stand-in for the game's API and download server: the answers for the card list and card detail, level up, protect, dress, discard.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // The item a discarded card sells for (ItemType.medal).
        public const int MedalItemId = 201;

        // The call's answer, or null when it is not one of this area's.
        JsonObject CardApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "card/detail": return CardDetail(p, request);
                case "card/levelup": return CardLevelUp(p, request);
                case "card/protect": return CardChange(p, request, c => c.Protected = request.GetInt("is_protect") == 1);
                case "card/change_dress": return CardChange(p, request, c => c.DisplayLimitBreak = request.GetInt("is_display_limit_break") == 1);
                case "card/discard": return CardDiscard(p, request);
            }
            return null;
        }

        static OwnedCard HeldCard(Player p, ApiRequest request)
        {
            int number = request.GetInt("card_number");
            return p.Cards.FirstOrDefault(c => c.CardNumber == number);
        }

        // The experience from level `from` to level `to` (m_card_exp: need_exp = level * 100 at each level).
        static int NeedExp(int from, int to)
        {
            int sum = 0;
            for (int level = from; level < to; level++) sum += level * 100;
            return sum;
        }

        JsonObject CardDetail(Player p, ApiRequest request)
        {
            var card = HeldCard(p, request);
            if (card == null) return Error(UnownedCard, "カードを所持していません。");
            var data = WithCommon(p, new JsonObject());
            data["card_detail"] = CardJson(card);
            data["is_enable_evolve"] = CanEvolve(p, card);
            return Ok(data);
        }

        // Levels a card up by add_level, paying coins (the point item) as its missing experience; the client's cost_count must match.
        JsonObject CardLevelUp(Player p, ApiRequest request)
        {
            var card = HeldCard(p, request);
            if (card == null) return Error(UnownedCard, "カードを所持していません。");
            int before = card.Level;
            int after = before + request.GetInt("add_level");
            int cost = NeedExp(before, after) - card.Exp;
            if (after <= before || after > Growth.MaxLevel(card) || cost != request.GetInt("cost_count", -1) || Held(p, Rules.LoginBonusItemId) < cost)
                return Error(CostInfoNotMatched, "消費する内容が変わりました。");
            Give(p, Rules.LoginBonusItemId, -cost);
            card.Level = after;
            card.Exp = 0;

            var data = WithCommon(p, new JsonObject());
            data["levelup"] = new JsonObject
            {
                ["cost_item_id"] = Rules.LoginBonusItemId, ["cost_item_count"] = cost, ["before"] = before, ["after"] = after,
            };
            data["card"] = CardJson(card);
            data["player_update"] = new JsonObject
            {
                ["card_list_update"] = new JsonArray(CardJson(card)),
                ["item_list_update"] = ItemList(p),
            };
            return Ok(data);
        }

        // Protect or dress: the change is kept and the card sent back to the client's card list.
        JsonObject CardChange(Player p, ApiRequest request, Action<OwnedCard> change)
        {
            var card = HeldCard(p, request);
            if (card == null) return Error(UnownedCard, "カードを所持していません。");
            change(card);
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject { ["card_list_update"] = new JsonArray(CardJson(card)) };
            return Ok(data);
        }

        // Sells the cards for medals. CardDiscardApi (from the discard screen and the gacha result's discard popup)
        // posts the card numbers as one "[n,n,...]" value under a name the code does not spell out: the value is read by its form.
        JsonObject CardDiscard(Player p, ApiRequest request)
        {
            var list = request.Form.Values.FirstOrDefault(v => v != null && v.StartsWith("[") && v.EndsWith("]"));
            if (list == null) return Error(1200, "売却するカードがありません。"); // VCATErrorCode.DataMismatch
            var numbers = list.Trim('[', ']').Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n => int.Parse(n.Trim())).ToList();
            var cards = numbers.Select(n => p.Cards.FirstOrDefault(c => c.CardNumber == n)).ToList();
            if (numbers.Count == 0 || cards.Any(c => c == null)) return Error(UnownedCard, "カードを所持していません。");
            // A protected card is never sold (the client greys it out; this is the server's own check).
            if (cards.Any(c => c.Protected)) return Error(1200, "保護されたカードは売却できません。");

            int medals = cards.Sum(c => Growth.Rarity(c).price * (c.LimitBreak + 1)); // CardSummaryDto.SellPrice
            Give(p, MedalItemId, medals);
            p.Cards.RemoveAll(c => cards.Contains(c));

            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject
            {
                ["card_list_delete"] = new JsonArray(numbers.Select(n => (JsonNode)n).ToArray()),
                ["item_list_update"] = ItemList(p),
            };
            return Ok(data);
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read: the experience rows past the shared ones up to the highest
        // max level and the medal item discarded cards sell for.
        static IEnumerable<(string table, Dictionary<string, object> row)> CardRows(Player p)
        {
            for (int level = Cards.ExpLevels + 1; level <= Cards.Rarities.Max(r => r.maxLevel); level++)
                yield return ("m_card_exp", Row(("m_card_exp_id", level), ("card_exp_id", 1), ("card_level", level), ("need_exp", level * 100)));
            yield return ("m_item", Row(("m_item_id", Server.MedalItemId), ("item_category", "others"), ("item_type", "medal"), ("event_type", ""),
                ("item_name", "メダル"), ("description", ""), ("effect", 0), ("link_name", ""), ("link_scheme", "")));
        }
    }
}
