// Stand-in for the app's Java HTTP plug-in VHttpPlugin reached through AndroidJavaObject: the real request is made with
// HttpClient on a background task, and its state, progress and body are polled by the caller each frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.AndroidReplacements
{
    public sealed class VHttpPlugin
    {
        const int StateRunning = 0;
        const int StateTimeout = 408;
        const int StateNoResponse = -1; // no HTTP answer at all (refused, unknown host, bad address)

        static readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        volatile int _state;
        volatile float _progress;
        volatile byte[] _response;
        Task _request;

        // A request with parameters is a form POST of them; without, a GET. timeout is in seconds (0 or less: none).
        public void vhttpRequest(string url, int timeout, string jsonHeader, string jsonParam)
        {
            _state = StateRunning;
            _progress = 0f;
            _response = null;
            var headers = ParseObject(jsonHeader);
            var form = ParseObject(jsonParam);
            _request = Task.Run(() => RunAsync(url, timeout, headers, form));
        }

        // The request runs outside simulated time: polling waits for its end (bounded by the request's own
        // timeout), so the answer is there on the first poll, as from a near server on a phone, and runs repeat.
        public int vhttpGetState()
        {
            if (_state == StateRunning) _request?.Wait();
            return _state;
        }

        public float vhttpGetProgress() { return _progress; }

        public byte[] vhttpGetResponse() { return _response; }

        async Task RunAsync(string url, int timeout, Dictionary<string, string> headers, Dictionary<string, string> form)
        {
            using (var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
            {
                try
                {
                    using (var request = new HttpRequestMessage(form.Count > 0 ? HttpMethod.Post : HttpMethod.Get, url))
                    {
                        if (form.Count > 0) request.Content = new FormUrlEncodedContent(form);
                        foreach (var h in headers)
                        {
                            if (request.Headers.TryAddWithoutValidation(h.Key, h.Value) || request.Content == null) continue;
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        using (var response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                        using (var stream = await response.Content.ReadAsStreamAsync(cts.Token))
                        {
                            long? length = response.Content.Headers.ContentLength;
                            var body = new MemoryStream();
                            var buffer = new byte[81920];
                            int n;
                            while ((n = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                            {
                                body.Write(buffer, 0, n);
                                if (length > 0) _progress = Math.Min(1f, (float)body.Length / length.Value);
                            }
                            _response = body.ToArray();
                            _progress = 1f;
                            _state = (int)response.StatusCode;
                        }
                    }
                }
                catch (OperationCanceledException) when (cts.IsCancellationRequested)
                {
                    Report("timed out after " + timeout + " s: " + url);
                    _state = StateTimeout;
                }
                catch (Exception e)
                {
                    Report("failed: " + url + ": " + e.Message);
                    _state = StateNoResponse;
                }
            }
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
