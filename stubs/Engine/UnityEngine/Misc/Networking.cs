// Stand-in for UnityEngine.Networking (UnityWebRequest, download and upload handlers) and the legacy WWW: real HTTP through HttpClient
// on a background task, file:// URLs (and plain absolute paths) read from disk. The frame that follows a request's sending waits
// (up to a minute of real time) for its answer, so coroutines resume on the frame thread one frame later however long it took.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    // What came back: the status, the headers, the body, or Unity's wording of what went wrong.
    internal sealed class WebAnswer
    {
        public long code;
        public Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] body = new byte[0];
        public string error;               // null on success
        public bool connectionError;       // no HTTP answer at all
    }

    internal static class WebFetch
    {
        static readonly HttpClient Client = new HttpClient(new SocketsHttpHandler { AllowAutoRedirect = true }) { Timeout = Timeout.InfiniteTimeSpan };
        // How long, in real time, the frames wait for one answer before running on without it.
        internal static TimeSpan waitLimit = TimeSpan.FromSeconds(60);

        sealed class Pending
        {
            public Task task;
            public Action onDone;
            public DateTime waitUntil;
        }
        static readonly List<Pending> _pending = new List<Pending>();

        static WebFetch() { Runtime.onUpdate += Pump; }

        // onDone runs on the frame thread, in the first frame that finds the task finished.
        internal static void Track(Task task, Action onDone)
        {
            lock (_pending) _pending.Add(new Pending { task = task, onDone = onDone, waitUntil = DateTime.UtcNow + waitLimit });
        }

        static void Pump()
        {
            List<Pending> list;
            lock (_pending) list = _pending.ToList();
            foreach (var p in list)
            {
                var left = p.waitUntil - DateTime.UtcNow;
                if (!p.task.IsCompleted && left > TimeSpan.Zero) ((IAsyncResult)p.task).AsyncWaitHandle.WaitOne(left);
                if (!p.task.IsCompleted) continue;
                lock (_pending) _pending.Remove(p);
                try { p.onDone?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // A local file for file: URLs and rooted paths, else null.
        internal static string LocalPath(string url)
        {
            if (string.IsNullOrEmpty(url)) return null;
            if (url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out var u) && u.IsFile) return u.LocalPath;
                return Uri.UnescapeDataString(url.Substring(5).TrimStart('/').Insert(0, "/"));
            }
            return url.IndexOf("://", StringComparison.Ordinal) < 0 && Path.IsPathRooted(url) ? url : null;
        }

        internal static WebAnswer ReadFile(string path, bool head)
        {
            var a = new WebAnswer();
            try
            {
                var bytes = File.ReadAllBytes(path);
                a.code = 200;
                a.headers["Content-Length"] = bytes.Length.ToString();
                if (!head) a.body = bytes;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                a.connectionError = true;
                a.error = "Cannot connect to destination host";
            }
            return a;
        }

        // progress[0] counts the bytes received so far, progress[1] the expected total (or -1).
        internal static async Task<WebAnswer> Send(string url, string method, byte[] body, string contentType, Dictionary<string, string> headers,
            int timeoutSeconds, CancellationToken abort, long[] progress)
        {
            var a = new WebAnswer();
            using (var cts = CancellationTokenSource.CreateLinkedTokenSource(abort))
            {
                if (timeoutSeconds > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
                try
                {
                    using (var req = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url))
                    {
                        if (body != null)
                        {
                            req.Content = new ByteArrayContent(body);
                            if (!string.IsNullOrEmpty(contentType)) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                        foreach (var h in headers)
                        {
                            if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase) && req.Content != null)
                            {
                                req.Content.Headers.Remove("Content-Type");
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                            else if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        using (var resp = await Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cts.Token).ConfigureAwait(false))
                        {
                            a.code = (long)resp.StatusCode;
                            foreach (var h in resp.Headers.Concat(resp.Content.Headers)) a.headers[h.Key] = string.Join(", ", h.Value);
                            Interlocked.Exchange(ref progress[1], resp.Content.Headers.ContentLength ?? -1);
                            using (var stream = await resp.Content.ReadAsStreamAsync(cts.Token).ConfigureAwait(false))
                            using (var ms = new MemoryStream())
                            {
                                var buf = new byte[81920];
                                int n;
                                while ((n = await stream.ReadAsync(buf, 0, buf.Length, cts.Token).ConfigureAwait(false)) > 0)
                                {
                                    ms.Write(buf, 0, n);
                                    Interlocked.Add(ref progress[0], n);
                                }
                                a.body = ms.ToArray();
                            }
                            if (a.code >= 400) a.error = "HTTP/1.1 " + a.code + " " + resp.ReasonPhrase;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    a.connectionError = true;
                    a.error = abort.IsCancellationRequested ? "Request aborted" : "Request timeout";
                }
                catch (HttpRequestException e)
                {
                    a.connectionError = true;
                    a.error = e.InnerException is System.Net.Sockets.SocketException se && se.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
                }
                catch (Exception e) when (e is UriFormatException || e is InvalidOperationException || e is NotSupportedException)
                {
                    a.connectionError = true;
                    a.error = "Malformed URL";
                }
            }
            return a;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";

        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> _responseHeaders;
        CancellationTokenSource _abort;
        readonly long[] _progress = new long[2];
        bool _sent, _done, _disposed;
        Result _result = Result.InProgress;
        string _error;
        long _code;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }
        public static UnityWebRequest Delete(string uri) { return new UnityWebRequest(uri, kHttpVerbDELETE); }
        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData)); }
        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? "")); }
        // Like Unity's Post(uri, string): the string is sent as a url-encoded form body.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }
        [Obsolete("UnityWebRequest.GetAudioClip is obsolete. Use UnityWebRequestMultimedia.GetAudioClip instead")]
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) { return UnityWebRequestMultimedia.GetAudioClip(uri, audioType); }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { return _done; } }
        public long responseCode { get { return _code; } }
        public string error { get { return _error; } }
        public Result result { get { return _result; } }
        public bool isNetworkError { get { return _result == Result.ConnectionError; } }
        public bool isHttpError { get { return _result == Result.ProtocolError; } }
        // The old name of isNetworkError: HTTP error codes do not count.
        public bool isError { get { return isNetworkError; } }
        public ulong downloadedBytes { get { return (ulong)Interlocked.Read(ref _progress[0]); } }
        public float downloadProgress
        {
            get
            {
                if (_done) return 1f;
                if (!_sent) return -1f;
                long total = Interlocked.Read(ref _progress[1]);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref _progress[0]) / total) : 0f;
            }
        }
        /// <summary>
        /// Stays 0 from sending until the answer is in, where Unity reports the share of the upload
        /// already sent.
        /// </summary>
        public float uploadProgress { get { return _done ? 1f : _sent ? 0f : -1f; } }

        public void SetRequestHeader(string name, string value)
        {
            if (_sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be altered");
            _requestHeaders[name] = value;
        }
        public string GetResponseHeader(string name) { return _responseHeaders != null && _responseHeaders.TryGetValue(name, out var v) ? v : null; }
        public Dictionary<string, string> GetResponseHeaders() { return _responseHeaders == null ? null : new Dictionary<string, string>(_responseHeaders); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            if (_disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            _sent = true;
            var op = new UnityWebRequestAsyncOperation(this);
            Task<WebAnswer> task;
            bool head = string.Equals(method, kHttpVerbHEAD, StringComparison.OrdinalIgnoreCase);
            var local = WebFetch.LocalPath(url);
            if (local != null) task = Task.FromResult(WebFetch.ReadFile(local, head));
            else
            {
                _abort = new CancellationTokenSource();
                var body = uploadHandler?.data;
                var type = uploadHandler?.contentType;
                var headers = new Dictionary<string, string>(_requestHeaders);
                var u = url; var m = method; var t = timeout; var token = _abort.Token;
                task = Task.Run(() => WebFetch.Send(u, m, body, type, headers, t, token, _progress));
            }
            WebFetch.Track(task, () => Finish(task.Result, op));
            return op;
        }
        [Obsolete("Use SendWebRequest. It returns a UnityWebRequestAsyncOperation which contains a reference to the WebRequest object.")]
        public AsyncOperation Send() { return SendWebRequest(); }

        void Finish(WebAnswer a, UnityWebRequestAsyncOperation op)
        {
            if (_done) return;
            _code = a.code;
            _responseHeaders = a.headers;
            _error = a.error;
            _result = a.connectionError ? Result.ConnectionError : a.error != null ? Result.ProtocolError : Result.Success;
            Interlocked.Exchange(ref _progress[0], a.body.Length);
            if (downloadHandler != null && !a.connectionError)
            {
                var failure = downloadHandler.Receive(a.body, this);
                if (failure != null && _result == Result.Success) { _result = Result.DataProcessingError; _error = failure; }
            }
            _done = true;
            op.Complete();
        }

        public void Abort()
        {
            if (!_sent || _done) return;
            _abort?.Cancel();
        }

        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            Abort();
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
        }
    }

    public class DownloadHandler : IDisposable
    {
        byte[] _data;

        // Takes the body of a finished request; answers an error text when the data cannot be used.
        internal virtual string Receive(byte[] body, UnityWebRequest request) { _data = body; return null; }

        public byte[] data { get { return _data; } }
        public string text { get { return _data == null ? null : Encoding.UTF8.GetString(_data); } }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) { return www.downloadHandler?.text; }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string _url;
        readonly AudioType _type;
        AudioClip _clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) { _url = url; _type = audioType; }
        public AudioClip audioClip { get { return _clip; } }
        internal override string Receive(byte[] body, UnityWebRequest request)
        {
            base.Receive(body, request);
            if (request.result == UnityWebRequest.Result.ProtocolError) return null;
            _clip = AudioClip.FromBytes(Path.GetFileNameWithoutExtension(new string((_url ?? "").TakeWhile(c => c != '?').ToArray())), body, _type);
            if (_clip.loadState == AudioDataLoadState.Failed) { _clip = null; return "Failed to decode audio data"; }
            return null;
        }
        public static AudioClip GetContent(UnityWebRequest www)
        {
            var h = www.downloadHandler as DownloadHandlerAudioClip;
            if (h == null) throw new InvalidOperationException("Cannot get content from an unfinished UnityWebRequest object");
            return h.audioClip;
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] _data;
        public byte[] data { get { return _data; } }
        public string contentType { get; set; } = "application/octet-stream";
        public virtual void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { _data = data; }
    }
}

namespace UnityEngine
{
    using UnityEngine.Networking;

    // The legacy download object: a yield instruction that waits for its answer. isDone reads the background task directly, so a
    // loop that spins on it ends too.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Task<WebAnswer> _task;
        readonly CancellationTokenSource _abort;
        readonly long[] _progress = new long[2];
        readonly string _url;
        Texture2D _texture;

        public WWW(string url)
        {
            _url = url;
            var local = WebFetch.LocalPath(url);
            if (local != null) _task = Task.FromResult(WebFetch.ReadFile(local, false));
            else
            {
                _abort = new CancellationTokenSource();
                var token = _abort.Token;
                _task = Task.Run(() => WebFetch.Send(url, "GET", null, null, new Dictionary<string, string>(), 0, token, _progress));
                // Only so that the next frame waits for the answer; the answer is read from the task itself.
                WebFetch.Track(_task, null);
            }
        }

        WebAnswer Answer { get { return _task.IsCompleted ? _task.Result : null; } }

        public override bool keepWaiting { get { return !isDone; } }
        public string url { get { return _url; } }
        public bool isDone { get { return _task.IsCompleted; } }
        public float progress
        {
            get
            {
                if (isDone) return 1f;
                long total = Interlocked.Read(ref _progress[1]);
                return total > 0 ? Math.Min(1f, (float)Interlocked.Read(ref _progress[0]) / total) : 0f;
            }
        }
        // Like Unity's WWW: "404 Not Found" for an HTTP error, the transport's message otherwise, null on success.
        public string error
        {
            get
            {
                var a = Answer;
                if (a == null || a.error == null) return null;
                return a.connectionError ? a.error : a.error.Replace("HTTP/1.1 ", "");
            }
        }
        public byte[] bytes { get { return Answer?.body ?? new byte[0]; } }
        public string text { get { var a = Answer; return a == null ? "" : Encoding.UTF8.GetString(a.body); } }
        public Texture2D texture
        {
            get
            {
                // The first texture made is kept, even one made before the answer came and so left
                // blank; Unity's WWW makes a new one on each read.
                if (_texture != null) return _texture;
                var t = new Texture2D(2, 2);
                if (isDone) t.LoadImage(bytes);
                return _texture = t;
            }
        }

        public AudioClip GetAudioClip(bool threeD) { return GetAudioClip(threeD, false, AudioType.UNKNOWN); }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return GetAudioClip(threeD, stream, AudioType.UNKNOWN); }
        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType)
        {
            var name = Path.GetFileNameWithoutExtension(new string((_url ?? "").TakeWhile(c => c != '?').ToArray()));
            return AudioClip.FromBytes(name, isDone ? bytes : null, audioType);
        }

        public void Dispose() { if (!isDone) _abort?.Cancel(); }
    }
}
