using Amazon;
using Amazon.CognitoIdentity;
using System;
using System.Collections;
using System.Threading;
using UnityEngine;

/// <summary>
/// LanlevexFit AWS Cognito Credentials associated with the current LanlevexFit Network identity pool.
/// </summary>
public class LanlevexFitCredentials : CognitoAWSCredentials
{
    #region Constants
    /// <summary>The provider name.</summary>
    public const string PROVIDER_NAME = "login.example.provider";
    /// <summary>The identity pool.</summary>
    private const string IDENTITY_POOL = "us-east-1:YOUR-IDENTITY-POOL-ID";
    #endregion

    #region Static Variables
    /// <summary>The region.</summary>
    private static readonly RegionEndpoint REGION = RegionEndpoint.USEast1;
    /// <summary>Are we using a DeveloperId or custom?</summary>
    public static bool DeveloperId;
    #endregion

    #region Constructor
    /// <summary>
    /// Initializes a new instance of the <see cref="LanlevexFitCredentials" /> class.
    /// </summary>
    public LanlevexFitCredentials() : base(IDENTITY_POOL, REGION)
    {

    }
    #endregion

    #region Public Members
    /// <summary>
    /// Performs identity refresh.
    /// </summary>
    /// <returns>The identity, or null when the login failed.</returns>
    public override IdentityState RefreshIdentity()
    {
        // If using our own developer API, we need to handle refresh
        if (DeveloperId)
        {
            // The refresh must return synchronously, so the coroutine runs on the main thread
            // while this thread blocks until the callback fires.
            IdentityState state = null;
            ManualResetEvent waitLock = new ManualResetEvent(false);

            MainThreadDispatcher.ExecuteCoroutineOnMainThread(Login(s =>
            {
                // Update the state and signal that the callback is complete.
                state = s;
                // The state is assigned before Set so the waiting thread reads the new value.
                waitLock.Set();
            }));

            // Wait for WWW to complete
            waitLock.WaitOne();
            // The result is null when WWW reported an error.
            return state;
        }

        // Otherwise, default to the base refresh
        return base.RefreshIdentity();
    }
    #endregion

    #region Login Functions
    /// <summary>
    /// Perform login from the LanlevexFit DevAPI.
    /// </summary>
    /// <param name="callback">Callback once finished.</param>
    /// <returns>Coroutine enumerator.</returns>
    private IEnumerator Login(Action<IdentityState> callback)
    {
        // Get response from network
        WWW www = DeveloperAPI.Instance.CreateLogin();
        // This yields until the request completes.
        yield return www;

        // A failed login gives no identity state
        if (!string.IsNullOrEmpty(www.error))
        {
            // Null is still delivered so that the waiting refresh is released.
            callback.Invoke(null);
            yield break;
        }

        // Convert to JSON
        JsonObject json = new JsonObject(www.text);

        // Retrieve token and identity id
        string token = string.Empty, identityId = string.Empty;
        // Missing fields stay as empty strings, not null.
        if (json.HasField(DeveloperAPI.TOKEN_KEY))
        {
            token = json.GetField<string>(DeveloperAPI.TOKEN_KEY);
        }
        if (json.HasField(DeveloperAPI.IDENTITY_KEY))
        {
            identityId = json.GetField<string>(DeveloperAPI.IDENTITY_KEY);
        }

        // Return
        IdentityState state = new IdentityState(identityId, PROVIDER_NAME, token, false);
        callback.Invoke(state);
    }
    #endregion
}
