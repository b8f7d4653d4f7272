// Stand-in for the Facebook SDK for Unity (FB): a sign-in service for one user
using System;
using UnityEngine;

public static class FB
{
    // The Facebook account signed in on this phone: the setting LANLEVEXFIT_FACEBOOK_USER, else "fb-user"; tests may set another.
    public static string User = System.Environment.GetEnvironmentVariable("LANLEVEXFIT_FACEBOOK_USER") ?? "fb-user";

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string AccessToken { get; private set; } = string.Empty;

    public static void Init(Action onInitComplete)
    {
        Engine.Post(() =>
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        });
    }

    public static void Login(string scope, Action<FBResult> callback)
    {
        var user = User;
        Engine.Post(() =>
        {
            IsLoggedIn = true;
            AccessToken = "fb-token-" + user;
            if (callback != null) callback(new FBResult("{\"access_token\":\"" + AccessToken + "\",\"granted_scopes\":\"" + scope + "\"}"));
        });
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        AccessToken = string.Empty;
    }
}

public class FBResult
{
    public FBResult(string text) { Text = text; }
    public string Text { get; private set; }
}
