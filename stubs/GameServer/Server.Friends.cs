// Stand-in for the game's API and download server: the answers for FriendList, a friend's cards, DataTransfer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        JsonObject FriendApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
            }
            return null;
        }
    }

    public sealed partial class MasterDatabase
    {
        static IEnumerable<(string table, Dictionary<string, object> row)> FriendRows(Player p)
        {
            yield break;
        }
    }
}
