// Stand-in for the game's API and download server: the answers for the training board, limit break and evolution.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // The training board every card has here, its costs, and the costs of evolving.
    public static class Growth
    {
        public const int TreeId = 1;          // m_card_tree_id of every card (its pattern and bonus ids are the same)
        public const int GemCostId = 0;       // the gem cost row names no item: gems are counted over the gem items

        // The board's nodes: id, parent (0: root), place, the limit break it needs (0: none), what it gives (POWER, TECH, SPEED) and its cost row.
        public sealed class Node
        {
            public int Id, Parent, X, Y, NeedLimitBreak, CostId;
            public int[] Give;
        }

        public static readonly Node[] Nodes =
        {
            new Node { Id = 1, Parent = 0, X = 0, Y = 0, Give = new[] { 10, 0, 0 }, CostId = 1 },
            new Node { Id = 2, Parent = 1, X = 1, Y = 0, Give = new[] { 0, 15, 0 }, CostId = 2 },
            new Node { Id = 3, Parent = 2, X = 2, Y = 0, Give = new[] { 0, 0, 20 }, CostId = 3, NeedLimitBreak = 1 },
        };

        // The cost rows: the stones (item id, count) and the gems that stand for them when the stones are short.
        public static readonly (int id, (int item, int count)[] stones, int gems)[] Costs =
        {
            (1, new[] { (301, 1) }, 10),
            (2, new[] { (301, 2), (302, 1) }, 30),
            (3, new[] { (302, 2) }, 50),
        };

        // The items of this area: the stones (stone_red of sizes 1 small, 2 middle) and the evolve material.
        public static readonly (int id, string type, int effect, string name)[] Items =
        {
            (301, "stone_red", 1, "蒼き月の珠【小】"), (302, "stone_red", 2, "蒼き月の珠【中】"), (311, "evolve", 0, "進化の秘玉"),
        };

        // Evolving from a rarity: the coins (the point item) and the evolve material it takes.
        public static readonly (string rare, int coins, int material)[] EvolveCosts =
        {
            ("N", 100, 1), ("R", 300, 1), ("SR", 1000, 2),
        };

        public const int EvolveMaterialId = 311;

        public static Node FindNode(int id) { return Array.Find(Nodes, n => n.Id == id); }

        // The card's rarity row, counting its evolutions.
        public static int RarityIndex(OwnedCard c) { return Array.FindIndex(Cards.Rarities, r => r.rare == Cards.Find(c.MCardId)?.Rare) + c.EvolveCount; }

        public static (string rare, int maxLevel, int maxLimitBreak, int price) Rarity(OwnedCard c)
        {
            return Cards.Rarities[Math.Min(Math.Max(RarityIndex(c), 0), Cards.Rarities.Length - 1)];
        }

        // The level cap: each limit break short of the rarity's most lowers it by 5 (MCardRare.GetMaxLevelConsideredLimitBreak).
        public static int MaxLevel(OwnedCard c)
        {
            var r = Rarity(c);
            return r.maxLevel - (r.maxLimitBreak - c.LimitBreak) * 5;
        }
    }

    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject GrowthApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "tree/open": return TreeOpen(p, request);
                case "card/awaking": return Awaking(p, request);
                case "evolve/list": return EvolveList(p);
                case "evolve/detail": return EvolveDetail(p, request);
                case "evolve/play": return EvolvePlay(p, request);
            }
            return null;
        }

        static OwnedCard FindCard(Player p, int number) { return p.Cards.Find(c => c.CardNumber == number); }


        // Opens a node of the card's board: its parent open, its limit break reached, and its stones taken (or its gems, gem_use 1).
        JsonObject TreeOpen(Player p, ApiRequest request)
        {
            var card = FindCard(p, request.GetInt("card_number"));
            var node = Growth.FindNode(request.GetInt("node_id"));
            if (card == null) return Error(UnownedCard, "カードが見つかりません。");
            if (node == null || card.OpenedNodes.Contains(node.Id) || node.Parent != 0 && !card.OpenedNodes.Contains(node.Parent)
                || card.LimitBreak < node.NeedLimitBreak && card.EvolveCount == 0)
                return Error(1200, "このノードは開放できません。"); // VCATErrorCode.DataMismatch
            var cost = Array.Find(Growth.Costs, c => c.id == node.CostId);
            if (request.GetInt("gem_use") == 1)
            {
                if (Held(p, Rules.GemItemId) < cost.gems) return Error(CostInfoNotMatched, "ジェムが足りません。");
                p.Items[Rules.GemItemId] -= cost.gems;
            }
            else
            {
                if (cost.stones.Any(s => Held(p, s.item) < s.count)) return Error(CostInfoNotMatched, "素材が足りません。");
                foreach (var s in cost.stones) p.Items[s.item] -= s.count;
            }
            card.OpenedNodes.Add(node.Id);
            for (int i = 0; i < 3; i++) card.AddParams[i] += node.Give[i];

            var data = WithCommon(p, new JsonObject());
            data["card_detail"] = CardJson(card);
            data["player_update"] = new JsonObject { ["card_list_update"] = new JsonArray(CardJson(card)), ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }

        // Limit break: each sacrificed copy (same card and rarity, not protected) adds its own limit breaks plus one, up to the rarity's most; the copies go.
        JsonObject Awaking(Player p, ApiRequest request)
        {
            var card = FindCard(p, request.GetInt("awaking"));
            if (card == null) return Error(UnownedCard, "カードが見つかりません。");
            var numbers = (JsonNode.Parse(request.Get("sacrifice") ?? "[]") as JsonArray ?? new JsonArray()).Select(n => (int)n).ToList();
            var sacrifices = numbers.Select(n => FindCard(p, n)).ToList();
            int most = Growth.Rarity(card).maxLimitBreak;
            if (sacrifices.Count == 0 || sacrifices.Any(s => s == null || s == card || s.Protected || s.MCardId != card.MCardId
                || Growth.RarityIndex(s) != Growth.RarityIndex(card)) || card.LimitBreak >= most)
                return Error(1200, "限界突破できないカードです。");

            int before = Growth.MaxLevel(card);
            card.LimitBreak = Math.Min(most, card.LimitBreak + sacrifices.Sum(s => s.LimitBreak + 1));
            foreach (var s in sacrifices) p.Cards.Remove(s);

            var data = WithCommon(p, new JsonObject());
            data["awaking"] = new JsonObject { ["before"] = before, ["after"] = Growth.MaxLevel(card) };
            data["card"] = CardJson(card);
            data["player_update"] = new JsonObject
            {
                ["card_list_update"] = new JsonArray(CardJson(card)),
                ["card_list_delete"] = new JsonArray(numbers.Select(n => (JsonNode)n).ToArray()),
            };
            return Ok(data);
        }

        // What evolving the card takes: the coins and the material of its rarity (none at the highest).
        static List<(int item, int count)> EvolveCost(OwnedCard card)
        {
            var rare = Growth.Rarity(card).rare;
            int i = Array.FindIndex(Growth.EvolveCosts, e => e.rare == rare);
            if (i < 0 || Growth.RarityIndex(card) >= Cards.Rarities.Length - 1) return null;
            return new List<(int, int)> { (Rules.LoginBonusItemId, Growth.EvolveCosts[i].coins), (Growth.EvolveMaterialId, Growth.EvolveCosts[i].material) };
        }

        // A card evolves at its rarity's most limit breaks, below the highest rarity, with its costs held.
        bool CanEvolve(Player p, OwnedCard card)
        {
            var cost = EvolveCost(card);
            return cost != null && card.LimitBreak >= Growth.Rarity(card).maxLimitBreak && cost.All(c => Held(p, c.item) >= c.count);
        }

        JsonObject EvolveList(Player p)
        {
            var data = WithCommon(p, new JsonObject());
            data["card_list"] = new JsonArray(p.Cards.Where(c => CanEvolve(p, c)).Select(c => (JsonNode)new JsonObject { ["card_number"] = c.CardNumber }).ToArray());
            return Ok(data);
        }

        // The card as it would be after evolving: one rarity up, its limit breaks starting again.
        static OwnedCard Evolved(OwnedCard c)
        {
            return new OwnedCard
            {
                CardNumber = c.CardNumber, MCardId = c.MCardId, Level = c.Level, Exp = c.Exp, SkillLevel = c.SkillLevel, LimitBreak = 0,
                EvolveCount = c.EvolveCount + 1, New = c.New, Protected = c.Protected, DisplayLimitBreak = c.DisplayLimitBreak,
                OpenedNodes = new List<int>(c.OpenedNodes), AddParams = (int[])c.AddParams.Clone(),
            };
        }

        JsonObject EvolveDetail(Player p, ApiRequest request)
        {
            var card = FindCard(p, request.GetInt("card_number"));
            var cost = card == null ? null : EvolveCost(card);
            if (cost == null) return Error(1200, "進化できないカードです。");
            var data = WithCommon(p, new JsonObject());
            data["card_info"] = CardJson(card);
            data["evolved_card_info"] = CardJson(Evolved(card));
            // cost_type 0: CostType.item
            data["cost_info"] = new JsonArray(cost.Select(c => (JsonNode)new JsonObject { ["cost_type"] = 0, ["cost_id"] = c.item, ["cost_count"] = c.count }).ToArray());
            data["is_enable_evolve"] = CanEvolve(p, card);
            return Ok(data);
        }

        JsonObject EvolvePlay(Player p, ApiRequest request)
        {
            var card = FindCard(p, request.GetInt("card_number"));
            if (card == null || card.EvolveCount != request.GetInt("evolve_count", -1)) return Error(1200, "進化できないカードです。");
            if (!CanEvolve(p, card)) return Error(CostInfoNotMatched, "進化の条件を満たしていません。");
            foreach (var c in EvolveCost(card)) p.Items[c.item] -= c.count;
            var evolved = Evolved(card);
            p.Cards[p.Cards.IndexOf(card)] = evolved;

            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject { ["card_list_update"] = new JsonArray(CardJson(evolved)), ["item_list_update"] = ItemList(p) };
            return Ok(data);
        }
    }

    public sealed partial class MasterDatabase
    {
        // The item ids this area writes itself (the shared item rows leave them out).
        static IEnumerable<int> GrowthItemIds { get { return Growth.Items.Select(i => i.id); } }

        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> GrowthRows(Player p)
        {
            yield return ("m_card_tree", Row(("m_card_tree_id", Growth.TreeId), ("m_card_tree_pattern_id", Growth.TreeId), ("m_card_tree_bonus_id", Growth.TreeId),
                ("total_give_params", string.Join(",", Enumerable.Range(0, 3).Select(i => Growth.Nodes.Sum(n => n.Give[i])))), ("description", "")));
            foreach (var n in Growth.Nodes)
            {
                yield return ("m_card_tree_pattern_node", Row(("m_card_tree_pattern_node_id", n.Id), ("m_card_tree_pattern_id", Growth.TreeId), ("node_id", n.Id),
                    ("depth", n.X), ("parent_node_id", n.Parent), ("m_card_tree_pattern_node_release_condition_id", n.NeedLimitBreak > 0 ? n.Id : 0),
                    ("description", ""), ("x", n.X), ("y", n.Y), ("card_level", 1), ("opened_flag", 0), ("selectable_flag", 0)));
                if (n.NeedLimitBreak > 0)
                    yield return ("m_card_tree_pattern_node_release_condition", Row(("m_card_tree_pattern_node_release_condition_id", n.Id),
                        ("release_condition_type", "limit_break"), ("release_condition_value", n.NeedLimitBreak)));
                yield return ("m_card_tree_bonus", Row(("tree_bonus_id", Growth.TreeId), ("tree_id", Growth.TreeId), ("node_id", n.Id),
                    ("give_params", string.Join(",", n.Give)), ("card_level", 1), ("bonus_cost_id", n.CostId), ("icon_file_name", "tree_node_" + n.Id + ".png")));
            }
            foreach (var c in Growth.Costs)
            {
                foreach (var s in c.stones)
                    yield return ("m_card_tree_bonus_cost", Row(("bonus_cost_id", c.id), ("cost_type", "item"), ("cost_id", s.item), ("cost_count", s.count)));
                yield return ("m_card_tree_bonus_cost", Row(("bonus_cost_id", c.id), ("cost_type", "gem"), ("cost_id", Growth.GemCostId), ("cost_count", c.gems)));
            }
            foreach (var i in Growth.Items)
                yield return ("m_item", Row(("m_item_id", i.id), ("item_category", "others"), ("item_type", i.type), ("event_type", ""), ("item_name", i.name),
                    ("description", ""), ("effect", i.effect), ("link_name", ""), ("link_scheme", "")));
            // Each card's parameters after each evolution (param detail id = card id * 10 + evolve count): a tenth more per step.
            foreach (var c in Cards.All)
            {
                int steps = Cards.Rarities.Length - 1 - Array.FindIndex(Cards.Rarities, r => r.rare == c.Rare);
                for (int e = 1; e <= steps; e++)
                    yield return ("m_card_param_detail", Row(("m_card_param_detail_id", c.Id * 10 + e), ("m_card_param_id", c.Id), ("evolve_count", e),
                        ("min_params", string.Join(",", c.MinParams.Select(v => v * (10 + e) / 10))), ("max_params", string.Join(",", c.MaxParams.Select(v => v * (10 + e) / 10)))));
            }
        }
    }
}
