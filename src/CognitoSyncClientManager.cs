/*
 * Keeps one credentials object and one Cognito sync manager, set to the US East 1 region, for the
 * whole app. Both properties return null until init() has run.
 */
using Amazon;
using Amazon.CognitoIdentity;
using Amazon.CognitoSync;
using Amazon.CognitoSync.SyncManager;

/// <summary>
/// Holds the app's Cognito credentials and sync manager, made once by init().
/// </summary>
public static class CognitoSyncClientManager
{
	private static LanlevexFitCredentials _credentials;
	private static CognitoSyncManager _syncManager;

	public static void init()
	{
		// Later calls return at once, so the manager is built only once and keeps the credentials
		// made on the first call.
		if (_credentials != null)
			return;
		_credentials = new LanlevexFitCredentials();
		_syncManager = new CognitoSyncManager(_credentials, new AmazonCognitoSyncConfig { RegionEndpoint = RegionEndpoint.USEast1 });
	}

	public static CognitoAWSCredentials CognitoAWSCredentialsInstance { get { return _credentials; } }

	public static CognitoSyncManager CognitoSyncManagerInstance { get { return _syncManager; } }
}
