// Branches the start rests on, called in the running game without changing its scene: the API envelope against the server stand-in, and the permanent user data.
using System;
using System.Reflection;
using SolteDor;
using SolteDor.Core;
using UnityEngine;
using Xunit;

namespace Quaritro.Tests
{
    [Collection("Game")]
    public class StartBranchTests : IClassFixture<GameServerFixture>
    {
        readonly GameServerFixture _server;

        public StartBranchTests(GameServerFixture server)
        {
            _server = server;
        }

        // One request through the game's own request class, run step by step to its answer.
        ApiResponseInfo Request(string api, string mode)
        {
            // The fixture's mode decides how the server answers. The finally block puts it back to
            // normal for the next request.
            _server.Mode(mode);
            var before = Environment.GetEnvironmentVariable("API_ENDPOINT");
            Environment.SetEnvironmentVariable("API_ENDPOINT", _server.Endpoint);
            try
            {
                ApiResponseInfo answer = null;
                var request = new VCHttpWebRequest();
                request.SetURL(api);
                request.SetRequestParam(null, null);
                // The request's enumerator is stepped by hand rather than run by the game.
                var steps = request.ConnectStartAsync(r => { answer = r; request.Close(); });
                // The 100000-step cap stops a request that never answers from looping forever.
                // Stepping ends once the callback has fired or the enumerator is done.
                for (int i = 0; i < 100000 && answer == null && steps.MoveNext(); i++) { }
                Assert.NotNull(answer);
                return answer;
            }
            finally
            {
                Environment.SetEnvironmentVariable("API_ENDPOINT", before);
                _server.Mode("{\"mode\":\"normal\"}");
            }
        }

        [Fact]
        public void AnEnvelopeWithResultOneHandsOnItsData()
        {
            var answer = Request("player/create", "{\"mode\":\"normal\"}");
            Assert.True(answer.result);
            Assert.Equal(VCHttpWebRequest.ErrorStatus.None, answer.errorInfo.errorStatus);
            var data = LitJson.JsonMapper.ToObject(answer.data);
            // Only the inner data is handed on, with the result field of the envelope removed.
            Assert.False(data.ContainsKey("result"));
            Assert.False(string.IsNullOrEmpty((string)data["install_token"]));
        }

        /// <summary>
        /// Each error code maps to its own status. 3101 stands for the general API error case.
        /// </summary>
        [Theory]
        [InlineData(9001, VCHttpWebRequest.ErrorStatus.Maintenance)]
        [InlineData(9002, VCHttpWebRequest.ErrorStatus.MaintenanceParts)]
        [InlineData(9003, VCHttpWebRequest.ErrorStatus.ForceUpdate)]
        [InlineData(1003, VCHttpWebRequest.ErrorStatus.Transferred)]
        [InlineData(3101, VCHttpWebRequest.ErrorStatus.ApiError)]
        public void AnErrorEnvelopeGivesItsCodeMessageAndStatus(int code, VCHttpWebRequest.ErrorStatus status)
        {
            var answer = Request("boot/start", "{\"mode\":\"error\",\"code\":" + code + "}");
            Assert.False(answer.result);
            Assert.Equal(code, answer.errorInfo.code);
            Assert.Equal(status, answer.errorInfo.errorStatus);
            // The message carries its code in brackets, for example "(9001)".
            Assert.Contains("(" + code + ")", answer.errorInfo.message);
        }

        [Fact]
        public void PermanentDataKeepsItsKeysEncryptedAcrossAReloadUntilDeleted()
        {
            var keys = (VCPermanentData.KEY[])Enum.GetValues(typeof(VCPermanentData.KEY));
            // Values already stored are kept. null marks a key that was absent, so the finally
            // block can delete it.
            var saved = Array.ConvertAll(keys, k => PlayerPrefs.HasKey(k.ToString()) ? PlayerPrefs.GetString(k.ToString()) : null);
            // The test sets this private static field to null between the writes and the reads.
            var reload = typeof(PlayerPrefs).GetField("_values", BindingFlags.Static | BindingFlags.NonPublic);
            try
            {
                // This key belongs to nothing here and must survive DeleteAll.
                PlayerPrefs.SetString("unrelated_key", "stays");
                foreach (var key in keys) VCPermanentDataCore.SetData(key, "value of " + key);
                reload.SetValue(null, null);
                foreach (var key in keys)
                {
                    Assert.Equal("value of " + key, VCPermanentData.GetData(key));
                    // The stored string must not hold the plain value. Only GetData gives it back.
                    Assert.DoesNotContain("value of", PlayerPrefs.GetString(key.ToString()));
                    Assert.True(VCPermanentData.HasKeyAndNullOrEmptyCheck(key));
                }

                VCPermanentData.DeleteAll();
                reload.SetValue(null, null);
                foreach (var key in keys)
                {
                    // After DeleteAll, GetData gives an empty string, not null.
                    Assert.Equal("", VCPermanentData.GetData(key));
                    Assert.False(VCPermanentData.HasKeyAndNullOrEmptyCheck(key));
                }
                Assert.Equal("stays", PlayerPrefs.GetString("unrelated_key"));
            }
            finally
            {
                PlayerPrefs.DeleteKey("unrelated_key");
                // Each key gets its earlier value back, or is deleted if it did not exist before.
                for (int i = 0; i < keys.Length; i++)
                    if (saved[i] != null) PlayerPrefs.SetString(keys[i].ToString(), saved[i]);
                    else PlayerPrefs.DeleteKey(keys[i].ToString());
            }
        }
    }
}
