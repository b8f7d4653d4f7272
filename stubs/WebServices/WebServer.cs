// Stand-in for the outside web services' hosts: one server answering `/HOST/PATH?Q` for `https://HOST/PATH?Q`
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace WebServices
{
    public static class WebServer
    {
        // dotnet run --project stubs/WebServices -- --urls http://127.0.0.1:5180 [--data FOLDER] [--google-user NAME]
        public static void Main(string[] args) { Build(args).Run(); }

        /// <summary>Starts the server on a free loopback port (tests); its address is Address(app).</summary>
        public static WebApplication Start(string data)
        {
            WebApplication app = Build(new[] { "--urls", "http://127.0.0.1:0", "--data", data });
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        public static string Address(WebApplication app) { return app.Urls.First(); }

        // One lock a store file, whichever service opens it.
        internal static readonly ConcurrentDictionary<string, object> Gates = new ConcurrentDictionary<string, object>();

        static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            string data = app.Configuration["data"] ?? Environment.GetEnvironmentVariable("LANLEVEXFIT_SERVER_DATA")
                ?? Path.Combine(Environment.GetEnvironmentVariable("LANLEVEXFIT_DATA") ?? "data", "server");
            if (app.Configuration["google-user"] != null) GoogleAccounts.User = app.Configuration["google-user"];
            Accounts.Map(app, data);
            GoogleAccounts.Map(app, data);
            GoogleFitness.Map(app, data);
            RunKeeper.Map(app, data);
            Walgreens.Map(app, data);
            return app;
        }
    }

    // A JSON file in the servers' folder (web/NAME), read and written whole under a lock.
    public sealed class JsonFile<T> where T : new()
    {
        readonly string path;
        readonly object gate;

        public JsonFile(string data, string name)
        {
            path = Path.GetFullPath(Path.Combine(data, "web", name));
            gate = WebServer.Gates.GetOrAdd(path, _ => new object());
        }

        public R Use<R>(Func<T, R> work)
        {
            lock (gate)
            {
                T value = File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) : new T();
                R result = work(value);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, JsonSerializer.Serialize(value));
                return result;
            }
        }
    }
}
