// Stand-in for the game's API and download server: the answers for the decks (DeckMenu and the deck edit screens).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    // A player's decks: five card numbers a deck (0: an empty slot), as the edit screens send them.
    public sealed class Decks
    {
        public sealed class Deck
        {
            public string Category;   // DeckCategory name: quest, battle, favorite, hakoniwa
            public int Number;        // from 1
            public string MainSub;    // MainSub name: main, sub1, sub2 (battle squads; main elsewhere)
            public string Name;
            public int[] Members = new int[Size];
        }

        public const int Size = 5;            // the members the screens send (QuestDeckMemberChangeApi and the others)
        public const int QuestDecks = 5;      // one tab each on QuestDeckEdit
        public const int BattleDecks = 3;     // one a tab: POWER, TECH, SPEED (BattleDeckEditTabController)
        public const int FavoriteDecks = 1;   // FavoriteDeckEdit edits deck_list[0]
        public static readonly string[] Squads = { "main", "sub1", "sub2" };

        public readonly List<Deck> All = new List<Deck>();
        public int DefaultQuest = 1;

        public Decks()
        {
            for (int n = 1; n <= QuestDecks; n++) All.Add(new Deck { Category = "quest", Number = n, MainSub = "main", Name = "デッキ" + n });
            for (int n = 1; n <= BattleDecks; n++)
                foreach (var s in Squads) All.Add(new Deck { Category = "battle", Number = n, MainSub = s, Name = "" });
            for (int n = 1; n <= FavoriteDecks; n++) All.Add(new Deck { Category = "favorite", Number = n, MainSub = "main", Name = "お気に入り" + n });
            All.Add(new Deck { Category = "hakoniwa", Number = 1, MainSub = "main", Name = "" });   // the milk hall's members (SelectMemberView: deck 1)
        }

        public IEnumerable<Deck> Of(string category, int number = 0)
        {
            return All.Where(d => d.Category == category && (number == 0 || d.Number == number));
        }
    }

    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject DeckApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
                case "deck/list": return DeckList(p, request.Get("deck_category"));
                case "deck/organize": return DeckOrganize(p, request);
                case "deck/edit_name": return DeckEditName(p, request);
                case "deck/set_default": return DeckSetDefault(p, request);
            }
            return null;
        }

        // Content error codes the client knows (AbstractApi.AppErrorCode).
        const int UnownedCard = 4201, AlreadyIncludedInstance = 4202, AlreadyIncludedSameCard = 4204;

        static JsonNode DeckCard(Player p, int cardNumber)
        {
            var card = p.Cards.FirstOrDefault(c => c.CardNumber == cardNumber);
            return card == null ? null : DeckCardJson(p, card);
        }

        static JsonArray DeckCards(Player p, Decks.Deck d) { return new JsonArray(d.Members.Select(n => DeckCard(p, n)).ToArray()); }

        // A held card with the decks it stands in (CardDeckDto), for the card lists the client keeps.
        internal static JsonObject DeckCardJson(Player p, OwnedCard c)
        {
            var json = CardJson(c);
            json["deck_list"] = new JsonArray(p.Decks.All.Where(d => d.Members.Contains(c.CardNumber)).Select(d => (JsonNode)new JsonObject
            {
                ["deck_number"] = d.Number.ToString(), ["deck_category"] = d.Category, ["main_sub"] = d.MainSub,
            }).ToArray());
            json["use_flag"] = p.Decks.Of("favorite").Any(d => d.Members.Contains(c.CardNumber));
            return json;
        }

        // The decks as auth/download sends them (UserDeckGloupDto): a deck's squads, each with its name and five card numbers.
        internal static JsonArray DeckGroups(Player p)
        {
            var list = new JsonArray();
            foreach (var g in p.Decks.All.GroupBy(d => (d.Category, d.Number)))
            {
                var group = new JsonObject
                {
                    ["deck_category"] = (int)Enum.Parse<Category>(g.Key.Category),
                    ["deck_number"] = g.Key.Number,
                };
                foreach (var d in g)
                {
                    var squad = new JsonObject { ["deck_name"] = d.Name };
                    for (int i = 0; i < Decks.Size; i++) squad["card_number" + (i + 1)] = d.Members[i];
                    group[d.MainSub] = squad;
                }
                list.Add(group);
            }
            return list;
        }

        // DeckCategory's values as the client reads them in a number.
        enum Category { favorite = 1, quest = 2, battle = 3, hakoniwa = 4, tower = 5 }

        JsonObject DeckList(Player p, string category)
        {
            var data = WithCommon(p, new JsonObject());
            var list = new JsonArray();
            switch (category)
            {
                case "quest":
                    foreach (var d in p.Decks.Of("quest"))
                        list.Add(new JsonObject
                        {
                            ["deck_number"] = d.Number.ToString(), ["deck_name"] = d.Name, ["deck_category"] = d.Category, ["card_list"] = DeckCards(p, d),
                        });
                    data["default_quest_deck_number"] = p.Decks.DefaultQuest.ToString();
                    data["active_quest_deck_number"] = p.Quest.DeckNumber.ToString();   // the deck of the quest under way (0: none)
                    // The bond with each character held, as home/info sends it (Server.Chara.cs).
                    data["chara_intimacy_list"] = new JsonArray(p.Cards.Select(c => Cards.Find(c.MCardId)?.CharaId ?? 0).Where(id => id != 0).Distinct()
                        .Select(id => { var bond = IntimacyJson(p, id); bond["m_chara_id"] = id; return (JsonNode)bond; }).ToArray());
                    break;
                case "battle":
                    foreach (var d in p.Decks.Of("battle"))
                        list.Add(new JsonObject
                        {
                            ["deck_category"] = (int)Category.battle, ["deck_number"] = d.Number,
                            ["main_sub"] = Array.IndexOf(Decks.Squads, d.MainSub), ["card_list"] = DeckCards(p, d),
                        });
                    // The link skills each squad brings, as battle/info counts them (Server.Battle.cs): a list a squad of each deck.
                    data["battle_deck_info_list"] = new JsonObject
                    {
                        ["deck_skill_id_list"] = new JsonArray(Enumerable.Range(1, Decks.BattleDecks)
                            .Select(n => (JsonNode)new JsonArray(Decks.Squads.Select(s => (JsonNode)SquadSkills(p, p.Decks.Of("battle", n).First(d => d.MainSub == s), true)).ToArray())).ToArray()),
                    };
                    break;
                case "favorite":
                    foreach (var d in p.Decks.Of("favorite"))
                        list.Add(new JsonObject
                        {
                            ["deck_number"] = d.Number.ToString(), ["deck_name"] = d.Name, ["main_flag"] = d.Number == 1,
                            ["deck_category"] = d.Category, ["card_list"] = DeckCards(p, d),
                        });
                    break;
                default:
                    return Error(1300, "未対応のデッキです: " + category);
            }
            data["deck_list"] = list;
            return Ok(data);
        }

        // members: five card numbers for one deck (or the squad main_sub names), or five for each squad of a battle deck.
        JsonObject DeckOrganize(Player p, ApiRequest request)
        {
            if (request.Get("deck_category") == null) NameDeckForm(request);   // the recommended quest deck's unnamed values (Server.Quest.cs)
            string category = request.Get("deck_category");
            int number = request.GetInt("deck_number");
            var decks = p.Decks.Of(category, number).ToList();
            if (decks.Count == 0) return Error(1300, "未対応のデッキです: " + category + " " + number);
            var members = JsonNode.Parse(request.Get("members") ?? "[]") as JsonArray ?? new JsonArray();
            var squads = new List<(Decks.Deck deck, int[] cards)>();
            if (members.Count > 0 && members[0] is JsonArray)
            {
                if (members.Count != decks.Count) return Error(1200, "部隊の数が違います。");
                for (int i = 0; i < decks.Count; i++) squads.Add((decks[i], ((JsonArray)members[i]).Select(n => (int)n).ToArray()));
            }
            else
            {
                var mainSub = request.Get("main_sub");
                var deck = mainSub == null ? decks[0] : decks.FirstOrDefault(d => d.MainSub == mainSub || Array.IndexOf(Decks.Squads, d.MainSub).ToString() == mainSub);
                if (deck == null) return Error(1300, "未対応の部隊です: " + mainSub);
                // The recommended deck sends fewer cards than slots when the player holds fewer (CardListUtil.CoSetRecommendedQuestDeck): the rest stay empty.
                squads.Add((deck, members.Select(n => (int)n).Concat(Enumerable.Repeat(0, Math.Max(0, Decks.Size - members.Count))).ToArray()));
            }

            // The deck after the change: no card twice in it, nor two copies of one card in a squad.
            var after = decks.ToDictionary(d => d, d => d.Members);
            foreach (var (deck, cards) in squads)
            {
                if (cards.Length != Decks.Size) return Error(1200, "デッキの枠の数が違います。");
                after[deck] = cards;
            }
            var placed = after.Values.SelectMany(c => c).Where(n => n != 0).ToList();
            if (placed.Any(n => p.Cards.All(c => c.CardNumber != n))) return Error(UnownedCard, "持っていないカードです。");
            if (placed.Count != placed.Distinct().Count()) return Error(AlreadyIncludedInstance, "同じカードが二度編成されています。");
            foreach (var cards in after.Values)
            {
                var ids = cards.Where(n => n != 0).Select(n => p.Cards.First(c => c.CardNumber == n).MCardId).ToList();
                if (ids.Count != ids.Distinct().Count()) return Error(AlreadyIncludedSameCard, "同じカードが編成されています。");
            }

            foreach (var pair in after) Array.Copy(pair.Value, pair.Key.Members, Decks.Size);
            var data = WithCommon(p, new JsonObject());
            data["player_update"] = new JsonObject
            {
                ["card_list_update"] = new JsonArray(p.Cards.Select(c => (JsonNode)DeckCardJson(p, c)).ToArray()),
            };
            return Ok(data);
        }

        JsonObject DeckEditName(Player p, ApiRequest request)
        {
            var deck = p.Decks.Of(request.Get("deck_category"), request.GetInt("deck_number")).FirstOrDefault();
            string name = request.Get("new_deck_name") ?? "";
            if (deck == null) return Error(1300, "未対応のデッキです。");
            // DeckNameEditPopup's rule: 1 to 8 characters.
            if (name.Length < 1 || name.Length > 8) return Error(1200, "デッキ名は1〜8文字で入力してください");
            foreach (var d in p.Decks.Of(deck.Category, deck.Number)) d.Name = name;
            return Ok(WithCommon(p, new JsonObject()));
        }

        JsonObject DeckSetDefault(Player p, ApiRequest request)
        {
            var deck = p.Decks.Of(request.Get("deck_category"), request.GetInt("deck_number")).FirstOrDefault();
            if (deck == null || deck.Category != "quest") return Error(1300, "未対応のデッキです。");
            // The main deck is a full one (QuestDeckController's check before it asks).
            if (deck.Members.Contains(0)) return Error(1200, "デッキに空きがあります。");
            p.Decks.DefaultQuest = deck.Number;
            return Ok(WithCommon(p, new JsonObject()));
        }

        // The decks as the admin route shows them: category, number, squad, name and card numbers.
        internal static JsonArray DeckAdminJson(Player p)
        {
            return new JsonArray(p.Decks.All.Select(d => (JsonNode)new JsonObject
            {
                ["deck_category"] = d.Category, ["deck_number"] = d.Number, ["main_sub"] = d.MainSub, ["deck_name"] = d.Name,
                ["members"] = new JsonArray(d.Members.Select(n => (JsonNode)n).ToArray()),
                ["default"] = d.Category == "quest" && d.Number == p.Decks.DefaultQuest,
            }).ToArray());
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> DeckRows(Player p)
        {
            yield break;
        }
    }
}
