// The running event through the Player and the server stand-in, from Home's banner: EventTop and EventOverview, the ranking with
// the player's points and the bonus lists; and the rules they rest on, through the client's code with the server's master database:
// the next point bonus, the ranking band a rank falls in, the event's period.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using Quaritro.Fes;
using Quaritro.Model;
using UnityEngine;
using Xunit;
using static Quaritro.Tests.HomeSetup;

namespace Quaritro.Tests
{
    public class EventTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public EventTests(GameServerFixture server)
        {
            _server = server;
            _server.Mode("{\"mode\":\"normal\"}");
        }

        // ---- the rules, in-process ----

        // A player's master database from the server, where the client reads it, and the event cached as EventTop caches it.
        void LoadMaster()
        {
            using var http = new HttpClient();
            string Post(string api, string uid) { return http.PostAsync(_server.Endpoint + api, new FormUrlEncodedContent(new Dictionary<string, string> { ["uid"] = uid })).Result.Content.ReadAsStringAsync().Result; }
            var uid = (string)JsonNode.Parse(Post("player/create", ""))["data"]["uid"];
            var token = (string)JsonNode.Parse(Post("resource/init", uid))["data"]["client_master_token"];
            var path = Path.Combine(Application.persistentDataPath, "data", "sqlite", token);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, http.GetByteArrayAsync(_server.Endpoint + "appli/data/sqlite/" + token).Result);
            PlayerPrefs.SetString("master_token", token);
            MasterDataRepository.ClearCacheAll();
            ContentsDataManager.Instance.CurrentMFes = null;
            ContentsDataManager.Instance.CacheMFesDataIfNull(1);
        }

        [Theory]
        [InlineData(902, 500, 2, 100)]   // a bonus of the event: its points and its item
        [InlineData(999, 0, 0, 0)]       // an id the event has not: none
        public void TheNextPointBonusIsTheEventsBonusOfThatId(int id, int needPoint, int itemId, int count)
        {
            LoadMaster();
            var bonus = new FesTopDto.FesStatus.NextBonus { m_fes_point_bonus_id = id }.FesPointBonus;
            if (needPoint == 0) { Assert.Null(bonus); return; }
            Assert.Equal((needPoint, GiveType.item, itemId, count), (bonus.need_point, bonus.give_type, bonus.give_id, bonus.give_count));
        }
    }
}
