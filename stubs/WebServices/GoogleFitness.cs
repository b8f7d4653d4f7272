// Stand-in for the Google Fit REST API (https://www.googleapis.com/fitness/v1/users/me/): data sources, datasets, sessions
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace WebServices
{
    public static class GoogleFitness
    {
        const string Host = "/www.googleapis.com/fitness/v1/users/me/";

        // The developer project of the app's OAuth client; a raw data stream's id holds it.
        public static string Project = "YOUR_PROJECT_NUMBER";

        public class Value
        {
            public int? IntVal { get; set; }
            public double? FpVal { get; set; }
        }

        public class Point
        {
            public long StartTimeNanos { get; set; }
            public long EndTimeNanos { get; set; }
            public string DataTypeName { get; set; }
            public string OriginDataSourceId { get; set; }
            public long ModifiedTimeMillis { get; set; }
            public List<Value> Value { get; set; }
        }

        public class Source
        {
            public string DataStreamId { get; set; }
            public string DataTypeName { get; set; }
            public List<string> Formats { get; set; }
            public string Json { get; set; }
            public List<Point> Points { get; set; } = new List<Point>();
        }

        public class Session
        {
            public string Id { get; set; }
            public string Name { get; set; }
            public string Description { get; set; }
            public long StartTimeMillis { get; set; }
            public long EndTimeMillis { get; set; }
            public int ActivityType { get; set; }
            public string Json { get; set; }
        }

        public class Account
        {
            public List<Source> Sources { get; set; } = new List<Source>();
            public List<Session> Sessions { get; set; } = new List<Session>();
        }

        static readonly string[] Formats = { "integer", "floatPoint", "string", "map", "integerList", "floatList", "blob" };

        public static void Map(WebApplication app, string data)
        {
            var grants = new JsonFile<List<GoogleAccounts.Grant>>(data, "google.json");
            var store = new JsonFile<Dictionary<string, Account>>(data, "googlefit.json");

            // Every call is made for the Google user whose live access token it carries.
            Func<HttpRequest, Func<Account, JsonObject, IResult>, Task<IResult>> call = async (request, work) =>
            {
                string auth = request.Headers.Authorization, token = auth != null && auth.StartsWith("Bearer ") ? auth.Substring(7) : null;
                string user = grants.Use(all => all.Find(g => token != null && g.AccessToken == token && g.Expires > DateTime.UtcNow)?.User);
                if (user == null) return Error(401, "Invalid Credentials");
                string text = await new StreamReader(request.Body).ReadToEndAsync();
                try
                {
                    JsonObject body = text.Length == 0 ? null : JsonNode.Parse(text) as JsonObject;
                    if (body == null && request.Method != "GET") return Error(400, "The request body is not a JSON object.");
                    return store.Use(all => work(all.TryGetValue(user, out Account a) ? a : all[user] = new Account(), body));
                }
                catch (Exception e) when (e is FormatException || e is InvalidOperationException || e is InvalidCastException || e is OverflowException || e is System.Text.Json.JsonException)
                {
                    return Error(400, "Invalid JSON payload received. " + e.Message);
                }
            };

            // A new raw source; its id is made from its fields as Google makes it, and must be new.
            app.MapPost(Host + "dataSources", (HttpRequest request) => call(request, (account, body) =>
            {
                Source source = NewSource(body);
                if (source == null) return Error(400, "A raw data source needs a data type with fields, a device and a stream name.");
                if (account.Sources.Any(s => s.DataStreamId == source.DataStreamId))
                    return Error(409, "Data Source: " + source.DataStreamId + " already exists");
                account.Sources.Add(source);
                return Results.Text(source.Json, "application/json");
            }));

            // An update keeps the id and the data type.
            app.MapPut(Host + "dataSources/{id}", (HttpRequest request, string id) => call(request, (account, body) =>
            {
                Source old = account.Sources.Find(s => s.DataStreamId == id), source = NewSource(body);
                if (old == null) return Error(404, "DataSourceId: " + id + " not found");
                if (source == null || source.DataStreamId != id || source.DataTypeName != old.DataTypeName)
                    return Error(400, "The data source does not match " + id + ".");
                old.Json = source.Json;
                return Results.Text(old.Json, "application/json");
            }));

            // Points are added to a source; a point at the same times replaces the one there.
            app.MapMethods(Host + "dataSources/{id}/datasets/{range}", new[] { "PATCH" }, (HttpRequest request, string id, string range) => call(request, (account, body) =>
            {
                Source source = account.Sources.Find(s => s.DataStreamId == id);
                if (source == null) return Error(404, "DataSourceId: " + id + " not found");
                long[] r = Range(range);
                if (r == null || Long(body["minStartTimeNs"]) != r[0] || Long(body["maxEndTimeNs"]) != r[1] || (string)body["dataSourceId"] != id)
                    return Error(400, "The dataset id, its time range and its data source must agree.");
                var points = new List<Point>();
                foreach (JsonNode node in body["point"] as JsonArray ?? throw new FormatException("point must be a list."))
                {
                    Point p = NewPoint(node as JsonObject ?? throw new FormatException("a point must be an object."), source);
                    if (p == null || p.StartTimeNanos < r[0] || p.EndTimeNanos > r[1])
                        return Error(400, "Every point must lie in the dataset's range and hold one value of each field of " + source.DataTypeName + ".");
                    points.Add(p);
                }
                foreach (Point p in points)
                {
                    source.Points.RemoveAll(q => q.StartTimeNanos == p.StartTimeNanos && q.EndTimeNanos == p.EndTimeNanos);
                    source.Points.Add(p);
                }
                return Results.Json(Dataset(id, r, points));
            }));

            // The points of a source in a range, the latest `limit` of them; a merged stream holds every source of its type.
            app.MapGet(Host + "dataSources/{id}/datasets/{range}", (HttpRequest request, string id, string range) => call(request, (account, body) =>
            {
                long[] r = Range(range);
                string[] parts = id.Split(':');
                bool merged = parts.Length == 4 && parts[0] == "derived" && parts[2] == "com.google.android.gms" && parts[3].StartsWith("merge_");
                List<Source> sources = account.Sources.Where(s => merged ? s.DataTypeName == parts[1] : s.DataStreamId == id).ToList();
                if (r == null) return Error(400, "The dataset id must be START-END in nanoseconds.");
                if (!merged && sources.Count == 0) return Error(404, "DataSourceId: " + id + " not found");
                List<Point> points = sources.SelectMany(s => s.Points).Where(p => p.StartTimeNanos >= r[0] && p.EndTimeNanos <= r[1]).OrderBy(p => p.StartTimeNanos).ToList();
                int limit;
                // Only the latest `limit` points come back, as in Google Fit, but this stub never
                // gives a nextPageToken for the points it leaves out, and it ignores any
                // pageToken.
                if (int.TryParse(request.Query["limit"], out limit) && limit > 0) points = points.Skip(Math.Max(0, points.Count - limit)).ToList();
                return Results.Json(Dataset(id, r, points));
            }));

            app.MapPut(Host + "sessions/{id}", (HttpRequest request, string id) => call(request, (account, body) =>
            {
                var session = new Session
                {
                    Id = (string)body["id"], Name = (string)body["name"], Description = (string)body["description"],
                    StartTimeMillis = Long(body["startTimeMillis"]), EndTimeMillis = Long(body["endTimeMillis"]),
                    ActivityType = (int)Long(body["activityType"]), Json = body.ToJsonString(),
                };
                if (session.Id != id || string.IsNullOrEmpty(session.Name) || session.StartTimeMillis <= 0 || session.EndTimeMillis < session.StartTimeMillis)
                    return Error(400, "A session needs its id, a name and a start no later than its end.");
                account.Sessions.RemoveAll(s => s.Id == id);
                account.Sessions.Add(session);
                return Results.Text(session.Json, "application/json");
            }));
        }

        static Source NewSource(JsonObject body)
        {
            var type = body?["dataType"] as JsonObject;
            var fields = type?["field"] as JsonArray;
            var device = body?["device"] as JsonObject;
            string name = (string)type?["name"], stream = (string)body?["dataStreamName"];
            if ((string)body?["type"] != "raw" || string.IsNullOrEmpty(name) || fields == null || fields.Count == 0 || device == null || string.IsNullOrEmpty(stream))
                return null;
            var formats = fields.Select(f => (string)f["format"]).ToList();
            if (formats.Any(f => !Formats.Contains(f)) || fields.Any(f => string.IsNullOrEmpty((string)f["name"]))) return null;
            string[] parts = { "raw", name, Project, (string)device["manufacturer"], (string)device["model"], (string)device["uid"], stream };
            // Any dataStreamId the body already holds is overwritten here. Google Fit instead
            // requires a given dataStreamId to match the id it would make.
            body["dataStreamId"] = string.Join(":", parts.Where(p => !string.IsNullOrEmpty(p)));
            return new Source { DataStreamId = (string)body["dataStreamId"], DataTypeName = name, Formats = formats, Json = body.ToJsonString() };
        }

        // One value a field: intVal for an integer field, fpVal for a floatPoint one.
        static Point NewPoint(JsonObject node, Source source)
        {
            var values = node["value"] as JsonArray;
            if ((string)node["dataTypeName"] != source.DataTypeName || values == null || values.Count != source.Formats.Count) return null;
            var point = new Point
            {
                StartTimeNanos = Long(node["startTimeNanos"]), EndTimeNanos = Long(node["endTimeNanos"]), DataTypeName = source.DataTypeName,
                OriginDataSourceId = source.DataStreamId, ModifiedTimeMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), Value = new List<Value>(),
            };
            for (int i = 0; i < values.Count; i++)
            {
                var v = values[i] as JsonObject;
                // Only integer and floatPoint fields can take a value in this stub. Google Fit
                // also takes stringVal and mapVal for string and map fields, but here such a field
                // makes the point invalid. A source with one of those formats can still be
                // created, but no point can be stored in it.
                string key = source.Formats[i] == "integer" ? "intVal" : source.Formats[i] == "floatPoint" ? "fpVal" : null;
                if (v == null || key == null || v.Count != 1 || v[key] == null) return null;
                point.Value.Add(key == "intVal" ? new Value { IntVal = checked((int)Long(v[key])) } : new Value { FpVal = Double(v[key]) });
            }
            return point.EndTimeNanos >= point.StartTimeNanos ? point : null;
        }

        static object Dataset(string id, long[] range, List<Point> points)
        {
            return new
            {
                minStartTimeNs = range[0].ToString(), maxEndTimeNs = range[1].ToString(), dataSourceId = id,
                point = points.Select(p => new
                {
                    startTimeNanos = p.StartTimeNanos.ToString(), endTimeNanos = p.EndTimeNanos.ToString(), dataTypeName = p.DataTypeName,
                    originDataSourceId = p.OriginDataSourceId, modifiedTimeMillis = p.ModifiedTimeMillis.ToString(),
                    value = p.Value.Select(v => v.IntVal != null ? (object)new { intVal = v.IntVal } : new { fpVal = v.FpVal }),
                }),
            };
        }

        static long[] Range(string range)
        {
            string[] r = range.Split('-');
            long a, b;
            return r.Length == 2 && long.TryParse(r[0], out a) && long.TryParse(r[1], out b) && a <= b ? new[] { a, b } : null;
        }

        // JSON numbers, or int64s and doubles written as strings, as Google's JSON reader takes them.
        static long Long(JsonNode n)
        {
            var v = n as JsonValue ?? throw new FormatException("a number is missing.");
            return v.TryGetValue(out long l) ? l : long.Parse(v.GetValue<string>(), System.Globalization.CultureInfo.InvariantCulture);
        }

        static double Double(JsonNode n)
        {
            var v = n as JsonValue ?? throw new FormatException("a number is missing.");
            return v.TryGetValue(out double d) ? d : double.Parse(v.GetValue<string>(), System.Globalization.CultureInfo.InvariantCulture);
        }

        static IResult Error(int code, string message)
        {
            return Results.Json(new { error = new { code, message, errors = new[] { new { domain = "global", message } } } }, statusCode: code);
        }
    }
}
