// Stand-in for RunKeeper's Health Graph (https://runkeeper.com/apps/: authorize, token, de-authorize; https://api.runkeeper.com/: user, fitness activities)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace WebServices
{
    public static class RunKeeper
    {
        const string Web = "/runkeeper.com/apps/", Api = "/api.runkeeper.com/";

        // The RunKeeper user signed in on the authorize page.
        public static string User = "runkeeper-user";

        static readonly string[] Types = { "Running", "Cycling", "Mountain Biking", "Walking", "Hiking", "Downhill Skiing", "Cross-Country Skiing",
            "Snowboarding", "Skating", "Swimming", "Wheelchair", "Rowing", "Elliptical", "Other" };
        static readonly string[] StartFormats = { "ddd, d MMM yyyy HH:mm:ss", "ddd, d MMMM yyyy HH:mm:ss" };
        static readonly string[] PointTypes = { "start", "end", "gps", "pause", "resume", "manual" };

        public class Grant
        {
            public string User { get; set; }
            public string ClientId { get; set; }
            public string RedirectUri { get; set; }
            public string Code { get; set; }
            public string AccessToken { get; set; }
        }

        public class Activity
        {
            public string User { get; set; }
            public string Uri { get; set; }
            public string Type { get; set; }
            public DateTime StartTime { get; set; }
            public double Duration { get; set; }
            public string Json { get; set; }
        }

        public class Store
        {
            public List<Grant> Grants { get; set; } = new List<Grant>();
            public List<Activity> Activities { get; set; } = new List<Activity>();
        }

        public static void Map(WebApplication app, string data)
        {
            var store = new JsonFile<Store>(data, "runkeeper.json");

            // The authorize page answers at once: back to redirect_uri with a code for the user.
            app.MapGet(Web + "authorize", (HttpRequest request) =>
            {
                string client = request.Query["client_id"], redirect = request.Query["redirect_uri"];
                if (string.IsNullOrEmpty(client) || string.IsNullOrEmpty(redirect) || request.Query["response_type"] != "code")
                    return Results.Content("<html><head><title>Invalid request</title></head></html>", "text/html", statusCode: 400);
                string code = Guid.NewGuid().ToString("N");
                store.Use(s => { s.Grants.Add(new Grant { User = User, ClientId = client, RedirectUri = redirect, Code = code }); return 0; });
                return Results.Redirect(redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code);
            });

            // A code is exchanged once for a token that lasts until it is de-authorized.
            app.MapPost(Web + "token", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                return store.Use(s =>
                {
                    Grant grant = s.Grants.Find(g => g.Code != null && g.Code == form["code"]);
                    // This stub only checks that client_secret is not empty. RunKeeper, like any
                    // OAuth 2.0 provider, checks it against the app's secret.
                    if (form["grant_type"] != "authorization_code" || grant == null || grant.ClientId != form["client_id"] || grant.RedirectUri != form["redirect_uri"]
                        || string.IsNullOrEmpty(form["client_secret"]))
                        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                    grant.Code = null;
                    grant.AccessToken = Guid.NewGuid().ToString("N");
                    return Results.Json(new { access_token = grant.AccessToken, token_type = "Bearer" });
                });
            });

            app.MapPost(Web + "de-authorize", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string token = form["access_token"];
                return store.Use(s => s.Grants.RemoveAll(g => !string.IsNullOrEmpty(token) && g.AccessToken == token) > 0 ? Results.NoContent() : Results.StatusCode(401));
            });

            app.MapGet(Api + "user", (HttpRequest request) => store.Use(s =>
            {
                string user = UserOf(s, request);
                if (user == null) return Results.StatusCode(401);
                uint id = BitConverter.ToUInt32(SHA256.HashData(Encoding.UTF8.GetBytes(user)), 0) % 100000000;
                return Results.Json(new { userID = id, profile = "/profile", settings = "/settings", fitness_activities = "/fitnessActivities" });
            }));

            // A new activity: its type, a start time as RunKeeper writes it and an optional GPS path; it is kept under a new URI.
            app.MapPost(Api + "fitnessActivities", async (HttpRequest request) =>
            {
                string text = await new StreamReader(request.Body).ReadToEndAsync();
                return store.Use(s =>
                {
                    string user = UserOf(s, request);
                    if (user == null) return Results.StatusCode(401);
                    if (request.ContentType != "application/vnd.com.runkeeper.NewFitnessActivity+json") return Results.StatusCode(415);
                    Activity activity = NewActivity(text);
                    if (activity == null) return Results.StatusCode(400);
                    activity.User = user;
                    activity.Uri = "/fitnessActivities/" + (s.Activities.Count + 1);
                    s.Activities.Add(activity);
                    return Results.Created(activity.Uri, null);
                });
            });
        }

        static string UserOf(Store s, HttpRequest request)
        {
            string auth = request.Headers.Authorization;
            return auth != null && auth.StartsWith("Bearer ") ? s.Grants.Find(g => g.AccessToken != null && g.AccessToken == auth.Substring(7))?.User : null;
        }

        static Activity NewActivity(string text)
        {
            try
            {
                var body = JsonNode.Parse(text) as JsonObject;
                string type = (string)body?["type"];
                DateTime start;
                if (!Types.Contains(type) || !DateTime.TryParseExact((string)body["start_time"], StartFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                    return null;
                // A duration field in the body is not read here. Duration becomes the last path
                // timestamp, or 0 without a path.
                double duration = 0;
                foreach (JsonNode p in body["path"] as JsonArray ?? new JsonArray())
                {
                    double t = (double)p["timestamp"];
                    if (!PointTypes.Contains((string)p["type"]) || t < duration || Math.Abs((double)p["latitude"]) > 90 || Math.Abs((double)p["longitude"]) > 180)
                        return null;
                    duration = t;
                }
                return new Activity { Type = type, StartTime = start, Duration = duration, Json = text };
            }
            catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is NullReferenceException || e is System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }
}
