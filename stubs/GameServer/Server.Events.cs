// Stand-in for the game's API and download server: the answers for the running event (EventTop, EventOverview, EventRanking).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class Server
    {
        // The call's answer, or null when it is not one of this area's.
        JsonObject EventApi(Player p, ApiRequest request)
        {
            switch (request.Name)
            {
            }
            return null;
        }
    }

    public sealed partial class MasterDatabase
    {
        // The master rows this area's screens read.
        static IEnumerable<(string table, Dictionary<string, object> row)> EventRows(Player p)
        {
            yield break;
        }
    }
}
