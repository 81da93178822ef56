// The training board, limit break and evolution (from Home through CharaMenu) through the Player and the server stand-in,
// and the rules they rest on through the client's own code: a node's costs, the board's openable nodes, a limit break's materials, an evolved rarity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.Data.Sqlite;
using Quaritro.Awake;
using Quaritro.Card;
using Quaritro.Card.Tree;
using Quaritro.ItemList;
using RALDATOR.UpperView;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Quaritro.Tests
{
    /// <summary>
    /// Every test here drives a running client against the one server shared through the class
    /// fixture, then reads the server's record of the player back through HomeSetup to check what
    /// was saved.
    /// </summary>
    public class GrowthTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public GrowthTests(GameServerFixture server)
        {
            _server = server;
            // xUnit builds a new instance for each test while the fixture lives for the whole
            // class, so this puts the shared server back in normal mode before every test,
            // whatever an earlier test set.
            _server.Mode("{\"mode\":\"normal\"}");
        }

        /// <summary>
        /// Looks a card up in the admin state by its card_number. With no such card it returns
        /// null, and the caller's indexer then throws instead of failing an assertion.
        /// </summary>
        static JsonNode Card(JsonObject state, int number) { return state["cards"].AsArray().FirstOrDefault(c => (int)c["card_number"] == number); }

        /// <summary>
        /// With holder set, Block walks up from the name label to the first line indented less than
        /// it. The result is the whole list cell that shows that name, with its icons and marks.
        /// </summary>
        static string Cell(string tree, string name) { return HomeSetup.Block(tree, "nameLabel \"" + name + "\"", true); }

        [Fact]
        public void TrainingBoard_OpensANodeForItsStonesAndRefusesOneWhoseStonesAndGemsAreShort()
        {
            // The player holds 20 of item 2, the gems the shortage check below counts, and exactly
            // one of item 301. So the first node's stone cost can be paid once and no more.
            using var player = HomeSetup.AtHome(_server, "\"display_evolve\":true,\"cards\":[1001,2001],\"items\":{\"2\":20,\"301\":1}");
            player.Run("tap CardButton", "wait 5", "tap TrainingBoardButton", "wait 5", "tap キャラクター1", "wait 5", "tap Node1", "wait 3");
            var tree = player.Tree();
            // The detail shows 1 needed and 1 owned, so the stone button must be usable for this
            // node.
            Assert.Contains("SmallStoneNeedLabel \"1\"", tree);
            Assert.Contains("OwnSmallStoneLabel \"1\"", tree);
            tree = player.Run("tap ReleaseByStone", "wait 5", "tree");
            Assert.Contains("PowerLabel \"130\"", tree);
            // Once opened, the node shows its opened icon and its button is disabled, so it cannot
            // be opened twice.
            Assert.Contains("OpenedIcon", HomeSetup.Block(tree, "Node1"));
            Assert.Contains("Node1 [Button disabled]", HomeSetup.Block(tree, "Node1"));
            var state = HomeSetup.State(_server, player);
            // The server keeps the opened nodes as a comma-separated id list and the node's bonus
            // as add_params. Both must match what the client showed.
            Assert.Equal("1", (string)Card(state, 1)["opened_node_id_list"]);
            Assert.Equal("10,0,0", (string)Card(state, 1)["add_params"]);
            // The single stone is spent: 1 held less 1 needed leaves 0.
            Assert.Equal(0, HomeSetup.Item(state, 301));

            // The next node takes stones the player lacks, and more gems than he holds: the client's own shortage alert.
            tree = player.Run("tap Node2", "wait 3", "tree");
            // With no stones left the stone button is disabled. The gem button offers the node for
            // 30 gems against the 20 held.
            Assert.Contains("ReleaseByStone [Button disabled]", tree);
            Assert.Contains("GemReleaseButtonLabel \"ジェム30個で開放\"", tree);
            tree = player.Run("tap ReleaseByGem", "wait 2", "tree");
            Assert.Contains("ジェムが足りません。ショップでジェムを購入しますか？", tree);
            Assert.Contains("OpenedIcon", HomeSetup.Block(tree, "Node1"));
            // The refusal changes nothing on screen: node 1 stays open and node 2 stays closed.
            Assert.DoesNotContain("OpenedIcon", HomeSetup.Block(tree, "Node2"));
            state = HomeSetup.State(_server, player);
            Assert.Equal("1", (string)Card(state, 1)["opened_node_id_list"]);
            // Nothing reached the server either: the list is still just node 1 and the gems stay
            // at 20.
            Assert.Equal(20, HomeSetup.Item(state, 2));
        }

        [Fact]
        public void LimitBreak_TakesTheCopyShowsItsResultAndTheListShowsTheNewLimitBreak()
        {
            // Two copies of card 1001 give character 1 one material. Card 2001 has a single copy
            // and so nothing to give.
            using var player = HomeSetup.AtHome(_server, "\"display_evolve\":true,\"cards\":[1001,1001,2001]");
            player.Run("tap CardButton", "wait 5", "tap LimitBreakButton", "wait 5");
            // A card with no copy to give is not taken.
            var tree = player.Run("tap キャラクター2", "wait 3", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "AwakeCardList"), tree);
            // The count is cards held over the box's limit. It reads three here and two after the
            // limit break, because the material copy is consumed.
            Assert.Contains("CardCount \"3/100\"", tree);

            // Cell 0 of the selector's grid is the other copy of 1001. The awake button then
            // brings up the confirmation on AwakeDetail.
            tree = player.Run("tap キャラクター1", "wait 5", "tap Selector/recycleGridScroll/Content/0", "wait 1", "tap AwakeButton", "wait 1", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "AwakeDetail"), tree);
            Assert.Contains("選んだカードを素材にして限界突破しますか？", tree);
            // After the effect, tapping the screen collider skips ahead to the result popup.
            tree = player.Run("tap はい", "wait 8", "tap ScreenCollider", "wait 5", "tree");
            var popup = HomeSetup.Block(tree, "ConfirmPopup(Clone)");
            Assert.Contains("RaceText \"はじまりの一枚\"", popup);
            // The level cap before and after (card/awaking's before and after) in the scene's texts.
            Assert.Contains("beforeLevelText \"20\"", popup);
            // One limit break lifts the cap by 5, from 20 to 25, and the popup shows one bell
            // after and none before.
            Assert.Contains("afterLevelText \"25\"", popup);
            Assert.Equal(1, HomeSetup.Count(popup, "AfterBell(Clone)"));
            Assert.Equal(0, HomeSetup.Count(popup, "BeforeBell(Clone)"));

            tree = player.Run("tap ListButton", "wait 5", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "AwakeCardList"), tree);
            Assert.Contains("CardCount \"2/100\"", tree);
            // The remaining copy's cell carries one awake mark, matching its one limit break.
            Assert.Equal(1, HomeSetup.Count(Cell(tree, "キャラクター1"), "awakeMark(Clone)"));
            // One of the two copies is left, limit broken once.
            var copies = HomeSetup.State(_server, player)["cards"].AsArray().Where(c => (int)c["m_card_id"] == 1001).ToList();
            Assert.Single(copies);
            Assert.Equal(1, (int)copies[0]["limit_break"]);
        }

        [Fact]
        public void LimitBreak_TakesNoProtectedCopyAsMaterial()
        {
            // The protected copy comes first in the setup, yet the list shows it in cell 1, as the
            // protect icon there proves.
            using var player = HomeSetup.AtHome(_server, "\"cards\":[{\"m_card_id\":1001,\"protected\":true},1001]");
            // The list's first cell is the unprotected copy, whose only material would be the protected one: it is not taken.
            var tree = player.Run("tap CardButton", "wait 5", "tap LimitBreakButton", "wait 5", "tree");
            Assert.Contains("protectIcon", HomeSetup.Block(tree, "1"));
            // Tapping cell 0 leaves the player on the list with no detail opened, because that
            // card's only possible material is protected.
            tree = player.Run("tap Selector/recycleGridScroll/Content/0", "wait 5", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "AwakeCardList"), tree);
            Assert.False(HomeSetup.HasRoot(tree, "AwakeDetail"), tree);
        }

        [Fact]
        public void Evolve_TakesItsCostsShowsItsResultAndRefusesTheNextCardWhoseCoinsAreShort()
        {
            // Both cards are at limit break 4. The 300 of item 1 covers one evolution only, and
            // item 311 is taken by that evolution.
            using var player = HomeSetup.AtHome(_server, "\"display_evolve\":true,\"cards\":[{\"m_card_id\":3001,\"limit_break\":4},{\"m_card_id\":2001,\"limit_break\":4}],\"items\":{\"1\":300,\"311\":1}");
            var tree = player.Run("tap CardButton", "wait 5", "tap EvolveButton", "wait 5", "tree");
            Assert.Contains("evolveIcon", Cell(tree, "キャラクター3"));
            Assert.Contains("evolveIcon", Cell(tree, "キャラクター2"));

            // Confirming, waiting out the effect and tapping the collider lands back on the evolve
            // list with the result popup on top.
            tree = player.Run("tap キャラクター3", "wait 5", "tap evolveButton", "wait 1", "tap はい", "wait 8", "tap tapCollider", "wait 6", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "EvolveCardList"), tree);
            var popup = HomeSetup.Block(tree, "resultPopup(Clone)");
            Assert.Contains("cardName \"朝の風\"", popup);
            Assert.Contains("power \"80\"", popup);
            Assert.Contains("power \"88\"", popup);
            // The evolved card: its evolved frame, its limit breaks starting again; the other is no longer evolvable.
            var evolved = Cell(tree, "キャラクター3");
            Assert.Contains("frameImage", evolved);
            Assert.Equal(0, HomeSetup.Count(evolved, "awakeMark(Clone)"));
            // Character 2 loses its icon because the coins left after the first evolution no
            // longer cover its cost.
            Assert.DoesNotContain("evolveIcon", Cell(tree, "キャラクター2"));
            var state = HomeSetup.State(_server, player);
            Assert.Equal(1, (int)Card(state, 1)["evolve_count"]);
            // Evolving resets limit breaks to 0 and raises evolve_count to 1.
            Assert.Equal(0, (int)Card(state, 1)["limit_break"]);
            Assert.Equal(0, HomeSetup.Item(state, 311));
            Assert.Equal(1, HomeSetup.Item(state, 1));   // 300 and the day's login bonus, less 300

            tree = player.Run("tap closeButton", "wait 2", "tap キャラクター2", "wait 5", "tree");
            Assert.True(HomeSetup.HasRoot(tree, "EvolveDetail"), tree);
            // The cost is 300 coins and 1 is held, so the detail reports 300 - 1 = 299 short and
            // disables the button.
            Assert.Contains("attentionPointText \"コインが299足りません\"", tree);
            Assert.Contains("evolveButton [Button disabled]", tree);
            // The refusal stays in the client: the server still has character 2 unevolved.
            Assert.Equal(0, (int)Card(HomeSetup.State(_server, player), 2)["evolve_count"]);
        }
    }

    // The rules, in-process over a master database of one card (R, on a board of three nodes, the third needing a limit break).
    [Collection("Game")]
    public class GrowthRuleTests
    {
        /// <summary>
        /// Token is both the database file's name under data/sqlite and the master_token value the
        /// client uses to find that file.
        /// </summary>
        const string Token = "growth-rules";

        public GrowthRuleTests()
        {
            var path = Path.Combine(Application.persistentDataPath, "data", "sqlite", Token);
            // The database is built only when the file is missing. An existing file is reused as
            // is, so changes to the rows below take effect only once that file is deleted.
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "src", "MasterData", "master.sql"))) dir = dir.Parent;
                // With pooling off, disposing the connection closes the file instead of keeping it
                // open in a pool.
                using var db = new SqliteConnection("Data Source=" + path + ";Pooling=False");
                db.Open();
                // The schema comes from master.sql, then these rows follow. Node 1 has no parent,
                // node 2 hangs from 1, and node 3 from 2 behind release condition 1 (limit break
                // 1). Each node costs one item 301 or 10 gems. Rarity R allows level 30 and 4
                // limit breaks.
                var sql = File.ReadAllText(Path.Combine(dir.FullName, "src", "MasterData", "master.sql")) + @"
INSERT INTO m_card_rare (m_card_rare_id, rare, base_price, max_level, max_limit_break) VALUES (1, 'N', 50, 20, 4), (2, 'R', 100, 30, 4), (3, 'SR', 300, 40, 4), (4, 'SSR', 1000, 50, 4);
INSERT INTO m_chara (m_chara_id, chara_name) VALUES (1, 'キャラ');
INSERT INTO m_card (m_card_id, color, card_name, card_exp_id, m_chara_id, m_card_skill_id, rare, m_card_tree_id, awoken_change_flag, m_card_param_id) VALUES (1, 'red', 'カード', 1, 1, 1, 'R', 1, 0, 1);
INSERT INTO m_card_param_detail (m_card_param_detail_id, m_card_param_id, evolve_count, min_params, max_params) VALUES (1, 1, 0, '100,100,100', '300,300,300'), (2, 1, 1, '110,110,110', '330,330,330'), (3, 1, 2, '120,120,120', '360,360,360');
INSERT INTO m_card_tree (m_card_tree_id, m_card_tree_pattern_id, m_card_tree_bonus_id) VALUES (1, 1, 1);
INSERT INTO m_card_tree_pattern_node (m_card_tree_pattern_node_id, m_card_tree_pattern_id, node_id, parent_node_id, m_card_tree_pattern_node_release_condition_id, x, y, card_level)
    VALUES (1, 1, 1, 0, 0, 0, 0, 1), (2, 1, 2, 1, 0, 1, 0, 1), (3, 1, 3, 2, 1, 2, 0, 1);
INSERT INTO m_card_tree_pattern_node_release_condition (m_card_tree_pattern_node_release_condition_id, release_condition_type, release_condition_value) VALUES (1, 'limit_break', 1);
INSERT INTO m_card_tree_bonus (tree_bonus_id, tree_id, node_id, give_params, card_level, bonus_cost_id, icon_file_name) VALUES (1, 1, 1, '10,0,0', 1, 1, 'n1.png'), (1, 1, 2, '0,10,0', 1, 1, 'n2.png'), (1, 1, 3, '0,0,10', 1, 1, 'n3.png');
INSERT INTO m_card_tree_bonus_cost (bonus_cost_id, cost_type, cost_id, cost_count) VALUES (1, 'item', 301, 1), (1, 'gem', 0, 10);
INSERT INTO m_item (m_item_id, item_category, item_type, item_name, effect) VALUES (2, 'others', 'gem_reward', 'ジェム', 0), (301, 'others', 'stone_red', '珠', 1);
";
                using var command = db.CreateCommand();
                command.CommandText = sql;
                // One ExecuteNonQuery runs the whole script, each statement in turn.
                command.ExecuteNonQuery();
            }
            // Points the client at this file by token and clears the repository's cache so no
            // earlier master is served. The item master is requested only after both steps.
            PlayerPrefs.SetString("master_token", Token);
            Model.MasterDataRepository.ClearCacheAll();
            ItemManager.RequestMasterData();
        }

        /// <summary>
        /// Builds a copy of master card 1 at level 1 with no bonus params. The tests vary only its
        /// limit breaks, evolutions and opened nodes.
        /// </summary>
        static CardSummaryDto Card(int limitBreak = 0, int evolveCount = 0, string opened = "")
        {
            return new CardSummaryDto { card_number = 1, m_card_id = 1, card_level = 1, limit_break = limitBreak, evolve_count = evolveCount, opened_node_id_list = opened, add_params = "0,0,0" };
        }

        /// <summary>
        /// Resolves a text key to the client's displayed string, so assertions match whatever the
        /// text master holds.
        /// </summary>
        static string Text(string key) { return Tks.ExternalText.ExternalTextController.Instance.GetText(key); }

        // NodeDetailController: a node opens for its stones; short of them, for its gems after a confirmation, or not at all
        // with too few gems; a node whose parent is closed offers neither.
        [Theory]
        [InlineData(true, 1, 0, "stones")]
        [InlineData(true, 0, 10, "card_tree_release_popup")]
        [InlineData(true, 0, 9, "card_tree_shortage_popup")]
        [InlineData(false, 1, 10, "card_tree_attention_open_parent")]
        public void NodeDetail_OffersTheStonesTheGemsOrNothing(bool parentOpen, int stones, int gems, string expected)
        {
            Game.Goto(SceneType.SampleTop);
            // Item 2 counts the gems and item 301 the stones, against node 2's cost of one stone
            // or 10 gems. One stone pays directly, 10 gems just cover it, and 9 fall one short.
            ItemManager.InitalizeList(new List<UItemData> { new UItemData(2, gems, ""), new UItemData(301, stones, "") });
            var tree = new CardTreeDto { m_card_tree_id = 1 };
            // Node 2's parent is node 1, so whether node 1 is in the card's opened list and the
            // node's selectable_flag decide whether it can be opened.
            var node = tree.node_list.First(n => n.node_id == 2);
            node.pattern = tree.bonus_list.First(b => b.node_id == 2);
            node.selectable_flag = parentOpen;
            node.Icon = new GameObject("icon").AddComponent<RawImage>();
            var detail = UpperViewManager.CreateAndShow(Resources.Load<GameObject>("NodeDetail"), UpperViewMode.Modal, UpperViewLayer.Popup).GetComponent<NodeDetailController>();
            // Both callbacks do nothing, so only the view's own buttons and alerts are checked.
            detail.Initialize(node, Card(opened: parentOpen ? "1" : ""), (n, c) => { }, c => { });
            Game.Wait(1);

            var byStone = Game.GetField<Button>(detail, "ReleaseByStone");
            var byGem = Game.GetField<Button>(detail, "ReleaseByGem");
            try
            {
                if (!parentOpen)
                {
                    // A closed parent shows the attention text and hides both release buttons.
                    Assert.Equal(Text(expected), Game.GetField<Text>(detail, "AttentionLabel").text);
                    Assert.False(byStone.gameObject.activeSelf);
                    Assert.False(byGem.gameObject.activeSelf);
                }
                else if (expected == "stones")
                {
                    Assert.True(byStone.gameObject.activeSelf && byStone.interactable);
                    Assert.False(byGem.gameObject.activeSelf);
                }
                else
                {
                    // Short of stones, the stone button stays but is not interactable, and the gem
                    // button is the one offered.
                    Assert.False(byStone.interactable);
                    Assert.True(byGem.gameObject.activeSelf);
                    byGem.onClick.Invoke();
                    Game.Wait(1);
                    // Both alerts are format strings filled with the gem cost of 10. Game.Shows
                    // checks that the filled text is on screen.
                    Assert.True(Game.Shows(string.Format(Text(expected), 10)), expected);
                    // The alert's second button closes it (no / close).
                    Game.Tap(Text(expected == "card_tree_shortage_popup" ? "common_button_close" : "common_button_no"));
                    Game.Wait(1);
                }
            }
            finally
            {
                // The view and the throwaway icon are destroyed even when an assertion fails, so
                // the next case starts without a leftover popup.
                UpperViewManager.HideAndDestroy(detail.gameObject);
                UnityEngine.Object.Destroy(node.Icon.gameObject);
                Game.Wait(1);
            }
        }

        // TreeCardListController.RepaintItems: a card is picked while it has nodes left to open; nodes behind a limit break
        // count only once it is reached, or once the card has evolved (then at its rarity's most).
        [Theory]
        [InlineData(0, 0, false)]
        [InlineData(0, 1, true)]
        public void TreeList_CountsTheNodesTheCardsLimitBreakOpens(int limitBreak, int evolveCount, bool selectable)
        {
            // Opened "1,2" makes the release count 2. At limit break 0 with no evolution, node 3
            // is still behind its limit break, so the count considered is 2 and 2 < 2 fails. After
            // one evolution all 3 nodes count and 2 < 3 holds.
            var card = Card(limitBreak, evolveCount, "1,2");
            Assert.Equal(selectable, card.node_release_count < card.all_node_count_considered_limit_break);
        }

        // AwakeCharaSelectorView.IsSelectable: a material is taken while the card's limit breaks and those the chosen
        // materials give (each its own and one) stay below the rarity's most; a protected or used one never.
        [Theory]
        [InlineData(0, new[] { 0, 1 }, true, true)]
        [InlineData(1, new[] { 0, 1 }, true, false)]
        [InlineData(0, new int[0], false, false)]
        public void LimitBreak_TakesMaterialsUpToTheRaritysMost(int limitBreak, int[] chosen, bool materialFree, bool selectable)
        {
            var selector = new GameObject("selector").AddComponent<AwakeCharaSelectorView>();
            selector.SetData(Card(limitBreak));
            // Each chosen material gives its own limit breaks plus one, so materials at 0 and 1
            // give 1 + 2 = 3.
            selector.selectedDataList.AddRange(chosen.Select(lb => new ThumbnailDrawData { limit_break = lb, is_selectable = true }));
            // R's most is 4. At limit break 0, 0 + 3 = 3 is below 4, so another material is taken.
            // At limit break 1, 1 + 3 reaches 4 and is refused. A material marked not selectable
            // is refused even with none chosen.
            Assert.Equal(selectable, selector.IsSelectable(new ThumbnailDrawData { limit_break = 0, is_selectable = materialFree }));
            UnityEngine.Object.Destroy(selector.gameObject);
        }

        // CardSummaryDto.rarity and max_level: each evolution raises the rarity a step, up to the highest; the level cap
        // is the rarity's, 5 less for each limit break short of its most.
        [Theory]
        [InlineData(0, 0, CardRarity.R, 10)]
        [InlineData(1, 4, CardRarity.SR, 40)]
        [InlineData(2, 0, CardRarity.SSR, 30)]
        public void Evolve_RaisesTheRarityAndTheLevelCapFollowsTheLimitBreaks(int evolveCount, int limitBreak, CardRarity rarity, int maxLevel)
        {
            var card = Card(limitBreak, evolveCount);
            // Rarity steps up from R once per evolution: 0 stays R, 1 gives SR, and 2 gives SSR.
            Assert.Equal(rarity, card.rarity);
            // The cap is the rarity's max_level less 5 per missing limit break: R gives 30 - 5 × 4
            // = 10, SR at 4 of 4 stays 40, and SSR gives 50 - 5 × 4 = 30.
            Assert.Equal(maxLevel, card.max_level);
        }
    }
}
