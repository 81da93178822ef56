// Stand-in for the game's API and download server: the answers for ItemList, PresentList, PresentHistory, campaign codes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        JsonObject ItemApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
            }
            return null;
        }
    }

    public sealed partial class MasterDatabase
    {
        static IEnumerable<(string table, Dictionary<string, object> row)> ItemRows(Player p)
        {
            yield break;
        }
    }
}
