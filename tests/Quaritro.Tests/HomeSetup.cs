// A player set up through the server's admin route (tutorial finished, the cards and items given) and brought to Home as a player gets there.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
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

        // A new player's master database from the server, put where the client reads it (MasterDataRepository: data/sqlite/<master_token>),
        // for the in-process rule tests.
        public static void UseMasterDatabase(GameServerFixture server)
        {
            using var http = new HttpClient();
            string Post(string api, string uid) { return http.PostAsync(server.Endpoint + api, new FormUrlEncodedContent(new Dictionary<string, string> { ["uid"] = uid })).Result.Content.ReadAsStringAsync().Result; }
            var uid = (string)JsonNode.Parse(Post("player/create", ""))["data"]["uid"];
            var token = (string)JsonNode.Parse(Post("resource/init", uid))["data"]["client_master_token"];
            var path = Path.Combine(UnityEngine.Application.persistentDataPath, "data", "sqlite", token);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, http.GetByteArrayAsync(server.Endpoint + "appli/data/sqlite/" + token).Result);
            UnityEngine.PlayerPrefs.SetString("master_token", token);
            Quaritro.Model.MasterDataRepository.ClearCacheAll();
        }

        // The player's state as the server keeps it (the admin route's answer).
        public static JsonObject State(GameServerFixture server, PlayerProcess player)
        {
            return (JsonObject)JsonNode.Parse(server.Admin("player", "{\"uid\":\"" + player.Uid + "\"}"));
        }

        public static int Item(JsonObject state, int id) { return (int?)state["items"].AsArray().FirstOrDefault(i => (int)i["m_item_id"] == id)?["item_count"] ?? 0; }

        // How many lines of the tree are the object.
        public static int Count(string text, string what) { return text.Split('\n').Count(l => l.Trim() == what); }

        static int Indent(string line) { return line.Length - line.TrimStart().Length; }

        // The lines of the tree's object on that line with its children's, or of the object that holds it.
        public static string Block(string tree, string line, bool holder = false)
        {
            var lines = tree.Split('\n');
            int start = Array.FindIndex(lines, l => l.Trim() == line || l.TrimStart().StartsWith(line + " "));
            Assert.True(start >= 0, line + " not in:\n" + tree);
            int indent = Indent(lines[start]);
            if (holder) while (start > 0 && Indent(lines[start]) >= indent) start--;
            int end = start + 1;
            while (end < lines.Length && Indent(lines[end]) > Indent(lines[start])) end++;
            return string.Join("\n", lines.Skip(start).Take(end - start));
        }

        // The lines of the tree's last scene of that root (its root's line and those under it).
        public static string Scene(string tree, string root)
        {
            var lines = tree.Split('\n');
            int from = Array.LastIndexOf(lines, root);
            Assert.True(from >= 0, tree);
            return string.Join("\n", lines.Skip(from).TakeWhile((l, i) => i == 0 || l.StartsWith(" ")));
        }

        public static bool HasRoot(string tree, string name) { return tree.Split('\n').Contains(name); }

        // A line of the tree that is the object, with or without its text or state after it.
        public static bool Shows(string tree, string name) { return tree.Split('\n').Any(l => l.Trim() == name || l.TrimStart().StartsWith(name + " ")); }
    }
}
