// Stand-in for the game's API and download server: the answers for ShopList, the gem purchase, exchanges, histories.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        JsonObject ShopApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
            }
            return null;
        }
    }

    public sealed partial class MasterDatabase
    {
        static IEnumerable<(string table, Dictionary<string, object> row)> ShopRows(Player p)
        {
            yield break;
        }
    }
}
