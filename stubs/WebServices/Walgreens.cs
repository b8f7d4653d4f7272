// Stand-in for Walgreens' Balance Rewards steps API (https://www.walgreens.com/oauth/authorize.jsp, https://services.walgreens.com/api/: oauthtoken, activity)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace WebServices
{
    public static class Walgreens
    {
        const string Web = "/www.walgreens.com/", Api = "/services.walgreens.com/api/", Time = "yyyy-MM-dd HH:mm:ss";

        // The Balance Rewards member signed in on the authorize page; null: the person refuses.
        public static string User = "walgreens-user";
        public static readonly TimeSpan AccessLife = TimeSpan.FromHours(1), RefreshLife = TimeSpan.FromDays(30);

        public class Grant
        {
            public string User { get; set; }
            public string ClientId { get; set; }
            public string Code { get; set; }
            public string AccessToken { get; set; }
            public string RefreshToken { get; set; }
            public DateTime AccessExpires { get; set; }
            public DateTime RefreshExpires { get; set; }
        }

        public class Record
        {
            public string User { get; set; }
            public string Id { get; set; }
            public string Type { get; set; }
            public bool DeviceTracked { get; set; }
            public DateTime Timestamp { get; set; }
            public string Value { get; set; }
        }

        public class Store
        {
            public List<Grant> Grants { get; set; } = new List<Grant>();
            public List<Record> Records { get; set; } = new List<Record>();
        }

        public static void Map(WebApplication app, string data)
        {
            var store = new JsonFile<Store>(data, "walgreens.json");

            // The sign-in page answers at once: back to redirect_uri with a code and the state given.
            app.MapGet(Web + "oauth/authorize.jsp", (HttpRequest request) =>
            {
                string client = request.Query["client_id"], redirect = request.Query["redirect_uri"], state = request.Query["state"];
                if (string.IsNullOrEmpty(redirect)) return Results.Content("<html><head><title>Invalid request</title></head></html>", "text/html", statusCode: 400);
                if (string.IsNullOrEmpty(client) || request.Query["response_type"] != "code" || request.Query["scope"] != "steps"
                    || string.IsNullOrEmpty(request.Query["transaction_id"]) || string.IsNullOrEmpty(state))
                    return Results.Redirect(redirect + "?error=invalid_request");
                if (User == null) return Results.Redirect(redirect + "?error=access_denied&state=" + Uri.EscapeDataString(state));
                string code = Guid.NewGuid().ToString("N");
                store.Use(s => { s.Grants.Add(new Grant { User = User, ClientId = client, Code = code }); return 0; });
                return Results.Redirect(redirect + "?code=" + code + "&state=" + Uri.EscapeDataString(state));
            });

            // act=getOAuthToken: a code, or a live refresh token, gives a new access token; both expiries are sent as local times.
            app.MapPost(Api + "oauthtoken/v1", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string type = form["grant_type"];
                return store.Use(s =>
                {
                    // Only the presence of client_secret is checked in this stub; a real OAuth
                    // token endpoint also compares it with the secret registered for the client_id
                    // and refuses a wrong one.
                    if (form["act"] != "getOAuthToken" || form["channel"] != "5" || string.IsNullOrEmpty(form["transaction_id"]) || string.IsNullOrEmpty(form["client_secret"]))
                        return Error("400", "Invalid request.");
                    Grant grant = type == "authorization_code" ? s.Grants.Find(g => g.Code != null && g.Code == form["code"])
                        : type == "refresh_token" ? s.Grants.Find(g => g.RefreshToken != null && g.RefreshToken == form["refresh_token"] && g.RefreshExpires > DateTime.Now) : null;
                    if (grant == null || grant.ClientId != form["client_id"]) return Error("401", "Invalid grant.");
                    if (grant.Code != null)
                    {
                        grant.Code = null;
                        grant.RefreshToken = Guid.NewGuid().ToString("N");
                        grant.RefreshExpires = DateTime.Now.Add(RefreshLife);
                    }
                    grant.AccessToken = Guid.NewGuid().ToString("N");
                    grant.AccessExpires = DateTime.Now.Add(AccessLife);
                    return Results.Json(new
                    {
                        access_token = grant.AccessToken, refresh_token = grant.RefreshToken,
                        access_token_expires_in = grant.AccessExpires.ToString(Time, CultureInfo.InvariantCulture),
                        refresh_token_expires_in = grant.RefreshExpires.ToString(Time, CultureInfo.InvariantCulture),
                    });
                });
            });

            // act=deactivateToken ends the grant the access token belongs to.
            app.MapPost(Api + "oauthtoken/delete/v1", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string token = form["token"];
                return store.Use(s => form["act"] == "deactivateToken" && s.Grants.RemoveAll(g => !string.IsNullOrEmpty(token) && g.AccessToken == token) > 0
                    ? Results.Json(new { status = "success" }) : Error("401", "Invalid token."));
            });

            // {"creates"|"updates": [{access_token, affiliate_id, transaction_id, date, user_device_id, ..., data: [{id, type, device_tracked, timestamp, value}]}]}.
            // A record is kept by its id: a create needs a new id, an update replaces the record (or makes it).
            app.MapPost(Api + "steps/activity/v1", async (HttpRequest request) =>
            {
                string text = await new StreamReader(request.Body).ReadToEndAsync();
                return store.Use(s =>
                {
                    // Any non-empty apiKey passes in this stub, whereas the live service refuses a
                    // key it has not issued.
                    if (string.IsNullOrEmpty(request.Query["apiKey"])) return Error("403", "Missing apiKey.");
                    try
                    {
                        var body = (JsonObject)JsonNode.Parse(text);
                        var kept = new List<Record>();
                        foreach (string part in new[] { "creates", "updates" })
                            foreach (JsonNode entry in body[part] as JsonArray ?? new JsonArray())
                            {
                                string token = (string)entry["access_token"];
                                Grant grant = s.Grants.Find(g => g.AccessToken != null && g.AccessToken == token);
                                if (grant == null || grant.AccessExpires < DateTime.Now) return Error("401", "The access token is invalid or has expired.");
                                if ((string)entry["affiliate_id"] != grant.ClientId || string.IsNullOrEmpty((string)entry["transaction_id"]) || string.IsNullOrEmpty((string)entry["user_device_id"]))
                                    return Error("400", "Missing affiliate, transaction or device id.");
                                foreach (JsonNode d in (JsonArray)entry["data"])
                                {
                                    Record r = NewRecord(d, grant.User);
                                    if (r == null) return Error("400", "Invalid data: " + d.ToJsonString());
                                    if (part == "creates" && (s.Records.Any(x => x.User == r.User && x.Id == r.Id) || kept.Any(x => x.Id == r.Id)))
                                        return Error("409", "An activity with id " + r.Id + " exists.");
                                    kept.Add(r);
                                }
                            }
                        if (kept.Count == 0) return Error("400", "No data.");
                        foreach (Record r in kept)
                        {
                            s.Records.RemoveAll(x => x.User == r.User && x.Id == r.Id);
                            s.Records.Add(r);
                        }
                        return Results.Json(new { status = "success", count = kept.Count });
                    }
                    catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is InvalidCastException || e is NullReferenceException || e is System.Text.Json.JsonException)
                    {
                        return Error("400", "Invalid request body.");
                    }
                });
            });
        }

        // total_steps holds a count; running a duration (s) and a distance; general_exercise a duration (s) and its kind.
        static Record NewRecord(JsonNode d, string user)
        {
            string type = (string)d["type"], tracked = (string)d["device_tracked"];
            DateTime at;
            JsonNode v = d["value"];
            bool ok = type == "total_steps" ? (int)v >= 0
                : type == "running" ? (double)v["duration"] >= 0 && (double)v["distance"] >= 0
                : type == "general_exercise" ? (int)v["duration"] > 0 && !string.IsNullOrEmpty((string)v["type"]) : false;
            if (!ok || string.IsNullOrEmpty((string)d["id"]) || (tracked != "true" && tracked != "false")
                || !DateTime.TryParseExact((string)d["timestamp"], Time, CultureInfo.InvariantCulture, DateTimeStyles.None, out at))
                return null;
            return new Record { User = user, Id = (string)d["id"], Type = type, DeviceTracked = tracked == "true", Timestamp = at, Value = v.ToJsonString() };
        }

        static IResult Error(string code, string description)
        {
            return Results.Json(new { error_code = code, error = description, error_description = description }, statusCode: int.Parse(code));
        }
    }
}
