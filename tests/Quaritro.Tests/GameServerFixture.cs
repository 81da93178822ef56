// The server stand-in on a free loopback port for a test class, and the Player run as a subprocess against it.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Quaritro.Tests
{
    /// <summary>
    /// One server process for a test class. Its stdout lines are kept for Log and Calls.
    /// </summary>
    public sealed class GameServerFixture : IDisposable
    {
        readonly Process _process;
        readonly List<string> _log = new List<string>();
        readonly HttpClient _http = new HttpClient();
        public readonly string Endpoint;

        public GameServerFixture()
        {
            // The OS picks the port; it is released and the server is given it on its command
            // line.
            int port = FreePort();
            Endpoint = "http://127.0.0.1:" + port + "/";
            _process = Start(Built("stubs/GameServer", "GameServer.dll"), port.ToString(), null);
            // Output events come on another thread, hence the lock. The handler is attached before
            // reading begins so no line is lost.
            _process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (_log) _log.Add(e.Data); };
            _process.BeginOutputReadLine();
            // stderr is read, though not kept, so a full pipe can't stall the server.
            _process.BeginErrorReadLine();
            // It says it listens just before it does: ready once the admin switch answers.
            var until = DateTime.Now.AddSeconds(30);
            while (!Answers() && DateTime.Now < until) Thread.Sleep(100);
            // Asserted once more after the deadline, with whatever the server printed.
            Assert.True(Answers(), "the server stand-in did not start: " + string.Join("\n", Log()));
        }

        // A loopback port nothing listens on.
        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        bool Answers()
        {
            // .Result wraps a refused connection in an AggregateException, which means not up yet.
            try { return _http.GetAsync(Endpoint + "_admin/mode").Result.IsSuccessStatusCode; }
            catch (AggregateException) { return false; }
        }

        public string[] Log() { lock (_log) return _log.ToArray(); }

        // The API calls the server has answered from the given log line on, e.g. "player/create".
        public string[] Calls(int from = 0)
        {
            // A line holding " api player/create ..." gives "player/create".
            return Log().Skip(from).Where(l => l.Contains(" api ")).Select(l => l.Split(" api ")[1].Split(' ')[0]).ToArray();
        }

        public string Admin(string path, string json)
        {
            var answer = _http.PostAsync(Endpoint + "_admin/" + path, new StringContent(json, Encoding.UTF8, "application/json")).Result;
            return answer.Content.ReadAsStringAsync().Result;
        }

        public void Mode(string json) { Admin("mode", json); }

        public void Dispose()
        {
            // Kill(true) takes the process tree. It throws InvalidOperationException when the
            // process is already gone.
            try { _process.Kill(true); } catch (InvalidOperationException) { }
            _process.Dispose();
        }

        // A program built by the solution: the one beside the tests, or the project's own output.
        public static string Built(string project, string dll)
        {
            var here = Path.Combine(AppContext.BaseDirectory, dll);
            if (File.Exists(here)) return here;
            // The trailing separator is trimmed, or Name would be empty. From
            // bin/Debug/<framework> this gives the framework, then Debug as configuration.
            var dir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/', '\\'));
            var framework = dir.Name;
            var configuration = dir.Parent.Name;
            while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Quaritro.sln"))) dir = dir.Parent;
            Assert.True(dir != null, "no Quaritro.sln above " + AppContext.BaseDirectory);
            var path = Path.Combine(dir.FullName, project, "bin", configuration, framework, dll);
            Assert.True(File.Exists(path), path + " is not built");
            return path;
        }

        public static Process Start(string dll, string args, Dictionary<string, string> env)
        {
            // The dll path is quoted so spaces survive. stdin is UTF-8 without a BOM, so the first
            // command doesn't start with one.
            var info = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + args)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                StandardOutputEncoding = Encoding.UTF8,
                StandardInputEncoding = new UTF8Encoding(false),
            };
            // Entries are added to the inherited environment, replacing same-named ones.
            if (env != null) foreach (var pair in env) info.Environment[pair.Key] = pair.Value;
            return Process.Start(info);
        }
    }

    // One run of example/Player: commands go to its stdin; Run answers what it printed meanwhile.
    public sealed class PlayerProcess : IDisposable
    {
        readonly string _endpoint;
        readonly string _scene;
        readonly bool _ownsDataDir;
        Process _process;
        BlockingCollection<string> _lines;
        int _marks;
        public readonly string DataDir;
        public readonly StringBuilder All = new StringBuilder();
        // More of the Player's environment on its next start (e.g. URL_SCHEME_CODES: the app opened through its URL scheme).
        public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

        public PlayerProcess(GameServerFixture server, string dataDir = null, string scene = "Boot", string endpoint = null)
        {
            _endpoint = endpoint ?? server.Endpoint;
            _scene = scene;
            // A data dir passed in belongs to the caller and is left on disk. Only one made here
            // is deleted.
            _ownsDataDir = dataDir == null;
            DataDir = dataDir ?? Path.Combine(Path.GetTempPath(), "quaritro-player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Start();
        }

        void Start()
        {
            // The handlers capture this collection, so a late line from an earlier run can't land
            // in the new run's lines.
            var lines = _lines = new BlockingCollection<string>();
            // Env is read at each start, so changes take effect on the next Restart. API_ENDPOINT
            // and PLAYER_DATA_DIR always override it.
            _process = GameServerFixture.Start(GameServerFixture.Built("example/Player", "Player.dll"), _scene,
                new Dictionary<string, string>(Env) { ["API_ENDPOINT"] = _endpoint, ["PLAYER_DATA_DIR"] = DataDir });
            _process.OutputDataReceived += (_, e) => { if (e.Data != null) lines.Add(e.Data); };
            _process.ErrorDataReceived += (_, e) => { if (e.Data != null) lines.Add("stderr: " + e.Data); };
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
        }

        // Ends this run and starts the game again on the same data.
        public void Restart()
        {
            Quit();
            _process.Dispose();
            Start();
        }

        // Runs the commands; an unknown command's answer marks where their output ends.
        public string Run(params string[] commands)
        {
            // A fresh mark per Run, so an earlier run's marker is never taken for this one's end.
            var mark = "end_of_commands_" + (++_marks);
            foreach (var c in commands) _process.StandardInput.WriteLine(c);
            _process.StandardInput.WriteLine(mark);
            _process.StandardInput.Flush();
            var output = new StringBuilder();
            while (true)
            {
                // Up to 120 s for each line, not for the whole run.
                Assert.True(_lines.TryTake(out var line, TimeSpan.FromSeconds(120)), "the Player stopped answering; it printed:\n" + All + output);
                if (line.Contains("unknown command: " + mark)) break;
                // This line fails the run at once instead of letting later checks fail on a stale
                // tree.
                Assert.False(line.StartsWith("no active object"), line + "; the Player printed:\n" + All + output);
                output.AppendLine(line);
            }
            All.Append(output);
            return output.ToString();
        }

        public string Tree() { return Run("tree"); }

        // The uid the server gave at registration.
        public string Uid { get { return Regex.Match(All.ToString(), @"New uid is \[(\d+)\]").Groups[1].Value; } }

        public void Dispose()
        {
            Quit();
            _process.Dispose();
            // A directory still in use is left behind rather than failing the test.
            if (_ownsDataDir) try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        public void Quit()
        {
            if (_process.HasExited) return;
            try
            {
                _process.StandardInput.WriteLine("quit");
                // Closing stdin gives the Player end of input. After 10 s it is killed with its
                // children.
                _process.StandardInput.Close();
                if (!_process.WaitForExit(10000)) _process.Kill(true);
            }
            catch (Exception e) when (e is InvalidOperationException || e is IOException) { }
        }
    }

    // In front of the server: hands every call on, except that calls to TimeOut answer 408 (what the client reads as a timeout).
    public sealed class TimeoutFront : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();
        readonly HttpClient _http = new HttpClient();
        public readonly string Endpoint;
        /// <summary>
        /// volatile because the test sets it while the listener thread reads it.
        /// </summary>
        public volatile string TimeOut;
        /// <summary>
        /// Incremented with Interlocked from the listener thread.
        /// </summary>
        public int TimedOut;

        public TimeoutFront(GameServerFixture server)
        {
            Endpoint = "http://127.0.0.1:" + GameServerFixture.FreePort() + "/";
            _listener.Prefixes.Add(Endpoint);
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext c;
                    try { c = _listener.GetContext(); } catch (Exception) { return; }
                    // Matched against the end of the path, without the query.
                    if (TimeOut != null && c.Request.Url.AbsolutePath.EndsWith(TimeOut))
                    {
                        // Answered straight away and never passed to the server.
                        Interlocked.Increment(ref TimedOut);
                        c.Response.StatusCode = 408;
                        c.Response.Close();
                        continue;
                    }
                    // RawUrl keeps the query. Its leading slash goes because the server's Endpoint
                    // ends in one.
                    var forward = new HttpRequestMessage(new HttpMethod(c.Request.HttpMethod), server.Endpoint + c.Request.RawUrl.TrimStart('/'));
                    if (c.Request.HasEntityBody)
                    {
                        forward.Content = new StreamContent(c.Request.InputStream);
                        // The content type is passed on as received, without validation.
                        forward.Content.Headers.TryAddWithoutValidation("Content-Type", c.Request.ContentType);
                    }
                    // Synchronous: requests are handled one at a time on this thread.
                    var answer = _http.Send(forward);
                    c.Response.StatusCode = (int)answer.StatusCode;
                    c.Response.ContentType = answer.Content.Headers.ContentType?.ToString();
                    answer.Content.ReadAsStream().CopyTo(c.Response.OutputStream);
                    c.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Closing makes GetContext throw, which ends the listener thread.
        /// </summary>
        public void Dispose() { _listener.Close(); }
    }
}
