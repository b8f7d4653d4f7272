// Stand-in for the maker's account API (https://fitness-api.example/): e-mail accounts and their Cognito developer identities
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace WebServices
{
    public static class Accounts
    {
        const string Host = "/fitness-api.example/";

        public class Account
        {
            public string PasswordHash { get; set; }
            public string IdentityId { get; set; }
            public string ResetToken { get; set; }
        }

        public static void Map(WebApplication app, string data)
        {
            var accounts = new JsonFile<Dictionary<string, Account>>(data, "accounts.json");

            // Form fields email, password. A new account gets its identity in the game's Cognito pool.
            app.MapPost(Host + "sign_up", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string email = Email(form), password = form["password"];
                return accounts.Use(all =>
                {
                    var errors = new Dictionary<string, string[]>();
                    if (email.Length == 0) errors["email"] = new[] { "can't be blank" };
                    else if (!Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) errors["email"] = new[] { "is invalid" };
                    else if (all.ContainsKey(email)) errors["email"] = new[] { "has already been taken" };
                    if (string.IsNullOrEmpty(password)) errors["password"] = new[] { "can't be blank" };
                    else if (password.Length < 6) errors["password"] = new[] { "is too short (minimum is 6 characters)" };
                    if (errors.Count > 0) return Results.Json(new { errors }, statusCode: 422);
                    var account = all[email] = new Account { PasswordHash = Hash(email, password), IdentityId = "us-east-1:" + Guid.NewGuid() };
                    return Results.Json(Login(account), statusCode: 201);
                });
            });

            // The same answer on every sign-in: the account's identity and a fresh token for it.
            app.MapPost(Host + "sign_in", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string email = Email(form);
                return accounts.Use(all =>
                {
                    Account account;
                    if (!all.TryGetValue(email, out account) || account.PasswordHash != Hash(email, form["password"]))
                        return Results.Json(new { error = "Invalid email or password." }, statusCode: 401);
                    return Results.Json(Login(account));
                });
            });

            // Form field email: a reset link is made for a known account (the mail it would send is not sent).
            app.MapPost(Host + "password_resets", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                string email = Email(form);
                return accounts.Use(all =>
                {
                    Account account;
                    if (!all.TryGetValue(email, out account)) return Results.Json(new { errors = new { email = new[] { "not found" } } }, statusCode: 404);
                    account.ResetToken = Guid.NewGuid().ToString("N");
                    return Results.Json(new { }, statusCode: 201);
                });
            });
        }

        static string Email(IFormCollection form) { return ((string)form["email"] ?? "").Trim().ToLowerInvariant(); }

        static object Login(Account account) { return new { token = Guid.NewGuid().ToString("N"), identity_id = account.IdentityId }; }

        static string Hash(string email, string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email + "\n" + password)));
        }
    }
}
