// Stand-in for the app's Java HTTP plug-in VHttpPlugin reached through AndroidJavaObject: the real request is made with
// HttpClient on a background task, and its state, progress and body are polled by the caller each frame.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.AndroidReplacements
{
    public sealed class VHttpPlugin
    {
        const int StateRunning = 0;
        const int StateTimeout = 408;
        const int StateNoResponse = -1; // no HTTP answer at all (refused, unknown host, bad address)

        volatile int _state;
        volatile bool _received;
        volatile long[] _bytes = new long[2];
        volatile byte[] _response;
        Task _request;

        // A request with parameters is a form POST of them; without, a GET. timeout is in seconds (0 or less: none).
        public void vhttpRequest(string url, int timeout, string jsonHeader, string jsonParam)
        {
            _state = StateRunning;
            _received = false;
            _response = null;
            var bytes = _bytes = new long[2];
            var headers = ParseObject(jsonHeader);
            var form = ParseObject(jsonParam);
            _request = Task.Run(() => RunAsync(url, timeout, headers, form, bytes));
        }

        // The request runs outside simulated time: polling waits for its end (bounded by the request's own
        // timeout), so the answer is there on the first poll, as from a near server on a phone, and runs repeat.
        public int vhttpGetState()
        {
            if (_state == StateRunning) _request?.Wait();
            return _state;
        }

        public float vhttpGetProgress()
        {
            if (_received) return 1f;
            var bytes = _bytes;
            long total = Interlocked.Read(ref bytes[1]);
            return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref bytes[0]) / total) : 0f;
        }

        public byte[] vhttpGetResponse() { return _response; }

        // The request itself is the engine stand-in's (UnityWebRequest's), sent as a form.
        async Task RunAsync(string url, int timeout, Dictionary<string, string> headers, Dictionary<string, string> form, long[] bytes)
        {
            WebAnswer answer;
            try
            {
                var body = form.Count > 0 ? await new FormUrlEncodedContent(form).ReadAsByteArrayAsync() : null;
                answer = await WebFetch.Send(url, body != null ? "POST" : "GET", body, "application/x-www-form-urlencoded", headers, timeout, CancellationToken.None, bytes);
            }
            catch (Exception e)
            {
                answer = new WebAnswer { connectionError = true, error = e.Message };
            }
            if (answer.connectionError)
            {
                bool timedOut = answer.error == "Request timeout";
                Report(timedOut ? "timed out after " + timeout + " s: " + url : "failed: " + url + ": " + answer.error);
                _state = timedOut ? StateTimeout : StateNoResponse;
                return;
            }
            _response = answer.body;
            _received = true;
            _state = (int)answer.code;
        }

        static void Report(string message) { UnityPlayer.Post(() => Debug.LogWarning("[VHttpPlugin] request " + message)); }

        // The caller sends a flat JSON object of strings, or an empty string for none.
        static Dictionary<string, string> ParseObject(string json)
        {
            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(json)) return result;
            using (var doc = JsonDocument.Parse(json))
                foreach (var p in doc.RootElement.EnumerateObject())
                    result[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
            return result;
        }
    }
}
