// Stand-in for Google sign-in (OAuth 2.0 / OpenID Connect at https://accounts.google.com/): discovery, consent page, token, revoke
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace WebServices
{
    public static class GoogleAccounts
    {
        const string Host = "/accounts.google.com/", Web = "https://accounts.google.com/", Oob = "urn:ietf:wg:oauth:2.0:oob";

        // The Google account signed in on the consent page (--google-user NAME).
        public static string User = "google-user";

        public class Grant
        {
            public string User { get; set; }
            public string ClientId { get; set; }
            public string Code { get; set; }
            public string RefreshToken { get; set; }
            public string AccessToken { get; set; }
            public DateTime Expires { get; set; }
        }

        public static void Map(WebApplication app, string data)
        {
            var grants = new JsonFile<List<Grant>>(data, "google.json");

            app.MapGet(Host + ".well-known/openid-configuration", () => Results.Json(new
            {
                authorization_endpoint = Web + "o/oauth2/auth",
                token_endpoint = Web + "o/oauth2/token",
                revocation_endpoint = Web + "o/oauth2/revoke",
            }));

            // The consent page answers at once with a code for the user: sent to redirect_uri with the state, or for the
            // installed-app redirect (oob) shown in the page title.
            app.MapGet(Host + "o/oauth2/auth", (HttpRequest request) =>
            {
                string client = request.Query["client_id"], redirect = request.Query["redirect_uri"], state = request.Query["state"];
                if (string.IsNullOrEmpty(client) || string.IsNullOrEmpty(redirect) || request.Query["response_type"] != "code")
                    return Results.Content("<html><head><title>Error 400: invalid_request</title></head></html>", "text/html", statusCode: 400);
                string code = Guid.NewGuid().ToString("N");
                grants.Use(all => { all.Add(new Grant { User = User, ClientId = client, Code = code }); return 0; });
                if (redirect == Oob)
                    return Results.Content("<html><head><title>Success code=" + code + "</title></head></html>", "text/html");
                string back = redirect + (redirect.Contains('?') ? "&" : "?") + "code=" + code;
                return Results.Redirect(state == null ? back : back + "&state=" + Uri.EscapeDataString(state));
            });

            // A code is exchanged once, for a refresh token and an access token; a refresh token gives new access tokens.
            app.MapPost(Host + "o/oauth2/token", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string type = form["grant_type"], code = form["code"], refresh = form["refresh_token"];
                return grants.Use(all =>
                {
                    if (type != "authorization_code" && type != "refresh_token")
                        return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
                    Grant grant = all.Find(g => type == "authorization_code" ? g.Code != null && g.Code == code : g.RefreshToken != null && g.RefreshToken == refresh);
                    if (grant == null || grant.ClientId != form["client_id"]) return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                    var answer = new Dictionary<string, object>();
                    if (grant.Code != null) answer["refresh_token"] = grant.RefreshToken = "1/" + Guid.NewGuid().ToString("N");
                    grant.Code = null;
                    grant.AccessToken = "ya29." + Guid.NewGuid().ToString("N");
                    grant.Expires = DateTime.UtcNow.AddHours(1);
                    answer["access_token"] = grant.AccessToken;
                    answer["token_type"] = "Bearer";
                    answer["expires_in"] = 3600;
                    answer["id_token"] = IdToken(grant);
                    return Results.Json(answer);
                });
            });

            // Revoking either token ends the whole grant.
            app.MapGet(Host + "o/oauth2/revoke", (HttpRequest request) =>
            {
                string token = request.Query["token"];
                return grants.Use(all => all.RemoveAll(g => !string.IsNullOrEmpty(token) && (g.AccessToken == token || g.RefreshToken == token)) > 0
                    ? Results.Ok() : Results.Json(new { error = "invalid_token" }, statusCode: 400));
            });
        }

        // An unsigned JWT naming the user. It carries no issue time, so one user gets one token for one app (the AWS
        // stand-in takes the Cognito identity from the token given).
        static string IdToken(Grant grant)
        {
            return Part(new { alg = "none", typ = "JWT" }) + "." + Part(new { iss = "accounts.google.com", aud = grant.ClientId, sub = grant.User, email = grant.User + "@gmail.com", email_verified = true }) + ".";
        }

        static string Part(object value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(value))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }
}
