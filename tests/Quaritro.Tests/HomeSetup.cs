// A player set up through the server's admin route (tutorial finished, the cards and items given) and brought to Home as a player gets there.
using System.Linq;
using Xunit;

namespace Quaritro.Tests
{
    public static class HomeSetup
    {
        // setup: the admin route's fields beside uid and tutorial_step, e.g. "\"cards\":[1001,2001],\"items\":{\"2\":300}".
        public static PlayerProcess AtHome(GameServerFixture server, string setup = null)
        {
            var player = new PlayerProcess(server);
            player.Run("wait 6", "tap ruleToggle", "tap policyToggle", "tap agreeButton", "wait 14");
            Assert.Contains("\"tutorial_step\":0", server.Admin("player", "{\"uid\":\"" + player.Uid + "\",\"tutorial_step\":0" + (setup == null ? "" : "," + setup) + "}"));
            player.Restart();
            player.Run("wait 20", "tap OK", "wait 15", "tap tapScreenCollider", "wait 12", "tap dailyBonusPrefab(Clone)/tapScreenCollider", "wait 12");
            var tree = player.Tree();
            Assert.True(tree.Split('\n').Contains("Home"), tree);
            return player;
        }

        public static bool HasRoot(string tree, string name) { return tree.Split('\n').Contains(name); }

        // A line of the tree that is the object, with or without its text or state after it.
        public static bool Shows(string tree, string name) { return tree.Split('\n').Any(l => l.Trim() == name || l.TrimStart().StartsWith(name + " ")); }
    }
}
