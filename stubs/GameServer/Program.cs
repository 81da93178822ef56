// Stand-in for the game's API and download server: `dotnet run --project stubs/GameServer -- PORT [--mode MODE]`, on the loopback address only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: GameServer PORT [--mode normal|maintenance|force_update|error:CODE|delay:SECONDS[:COUNT]]");
                return 2;
            }
            var server = new Server(Path.Combine(AppContext.BaseDirectory, "data"));
            for (int i = 1; i + 1 < args.Length; i++)
                if (args[i] == "--mode") server.Mode.Set(args[i + 1], null);

            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = builder.Build();

            // The admin switch: what the API answers instead of its normal reply.
            app.MapPost("/_admin/mode", async (HttpContext context) =>
            {
                var body = await JsonNode.ParseAsync(context.Request.Body);
                server.Mode.Set((string)body?["mode"] ?? "normal", (string)body?["message"]);
                if (body?["code"] != null) server.Mode.Set("error:" + (int)body["code"], (string)body?["message"]);
                if (body?["seconds"] != null) server.Mode.Set("delay:" + (int)body["seconds"] + ":" + ((int?)body["count"] ?? 0), null);
                await Write(context, "application/json", server.Mode.Describe());
            });
            app.MapGet("/_admin/mode", (HttpContext context) => Write(context, "application/json", server.Mode.Describe()));
            // Sets up a player to try the screens past the tutorial: its tutorial step (0: finished), cards given, items held, card limit, whether the evolve menu shows.
            app.MapPost("/_admin/player", async (HttpContext context) =>
            {
                var body = await JsonNode.ParseAsync(context.Request.Body) as JsonObject ?? new JsonObject();
                var answer = server.SetPlayer((string)body["uid"], body);
                if (answer == null) context.Response.StatusCode = 404;
                await Write(context, "application/json", answer ?? "{\"error\":\"no such player\"}");
            });

            // Downloads: the master database, the display texts and the resource files (HEAD too: the album movie asks a file's size first).
            app.MapMethods("/appli/{**path}", new[] { "GET", "HEAD" }, (HttpContext context, string path) =>
            {
                Log(context, "download /appli/" + path);
                var file = server.Download("/" + path);
                if (file == null)
                {
                    context.Response.StatusCode = 404;
                    return Task.CompletedTask;
                }
                context.Response.ContentType = file.Value.type;
                context.Response.ContentLength = file.Value.body.Length;
                return context.Response.Body.WriteAsync(file.Value.body).AsTask();
            });

            // Every other path is an API call: a form POST (or a GET) answered in the client's envelope.
            app.Map("/{**api}", async (HttpContext context, string api) =>
            {
                var request = await ApiRequest.Read(context, api ?? "");
                Log(context, "api " + request.Name + " " + string.Join(",", request.Form.Keys));
                int delay = server.Mode.TakeDelay();
                if (delay > 0) await Task.Delay(TimeSpan.FromSeconds(delay));
                JsonObject answer = server.Answer(request);
                await Write(context, "application/json", answer.ToJsonString(Json.Options));
            });

            Console.WriteLine("GameServer: listening on http://" + IPAddress.Loopback + ":" + port + "/ (" + server.Mode.Describe() + ")");
            app.Run();
            return 0;
        }

        static Task Write(HttpContext context, string type, string text)
        {
            context.Response.ContentType = type + "; charset=utf-8";
            return context.Response.WriteAsync(text);
        }

        static void Log(HttpContext context, string what)
        {
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss") + " " + context.Request.Method + " " + what);
        }
    }

    // One API call: its name (the path without slashes at either end) and its parameters, form and query together.
    public sealed class ApiRequest
    {
        public string Name;
        public Dictionary<string, string> Form = new Dictionary<string, string>();

        public static async Task<ApiRequest> Read(HttpContext context, string path)
        {
            var request = new ApiRequest { Name = path.Trim('/') };
            foreach (var q in context.Request.Query) request.Form[q.Key] = q.Value.ToString();
            if (context.Request.HasFormContentType)
            {
                var form = await context.Request.ReadFormAsync();
                foreach (var f in form) request.Form[f.Key] = f.Value.ToString();
            }
            return request;
        }

        public string Get(string key) { return Form.TryGetValue(key, out var v) ? v : null; }

        public int GetInt(string key, int fallback = 0) { return int.TryParse(Get(key), out int v) ? v : fallback; }
    }

    public static class Json
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        };
    }
}
