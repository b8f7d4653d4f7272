// Stand-in for the AWS SDK: Cognito identity (credentials with logins; the identity id is computed from the logins)
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.Runtime;
using Amazon.Runtime.Internal.Util;
using Amazon.Util;

namespace Amazon.CognitoIdentity
{
    // Named by the app's AmazonCognitoIdentityCallback; no call of the app produces one.
    public class AmazonCognitoIdentityResult<TResponse> { }

    public class IdentityState
    {
        internal readonly string IdentityId;
        /// <summary>
        /// Only the identity id is kept; providerName, token and fromCache are ignored, whereas the
        /// SDK's IdentityState keeps all four.
        /// </summary>
        public IdentityState(string identityId, string providerName, string token, bool fromCache) { IdentityId = identityId; }
    }

    public class CognitoAWSCredentials : AWSCredentials
    {
        internal class Cache { public string Id { get; set; } public string Guest { get; set; } }

        readonly string pool, region, cacheFile;
        readonly Cache cache;
        readonly Dictionary<string, string> logins = new Dictionary<string, string>();
        readonly object refreshing = new object();
        volatile bool current;
        volatile string identityId;

        public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region)
        {
            pool = identityPoolId;
            this.region = region.SystemName;
            cacheFile = JsonFiles.Local("identity-" + Ids.FileName(pool) + ".json");
            cache = JsonFiles.Load<Cache>(cacheFile);
            identityId = cache.Id;
        }

        public void AddLogin(string providerName, string token) { lock (logins) logins[providerName] = token; current = false; }

        public void RemoveLogin(string providerName) { lock (logins) logins.Remove(providerName); current = false; }

        // Same logins, same identity; no logins: this phone's unauthenticated identity.
        public virtual IdentityState RefreshIdentity()
        {
            // The id is derived on the phone from the region, the pool and the sorted logins,
            // where the SDK asks the Cognito service for one.
            string key;
            lock (logins) key = string.Join("\n", logins.OrderBy(l => l.Key, StringComparer.Ordinal).Select(l => l.Key + "=" + l.Value));
            if (key.Length > 0) return new IdentityState(Ids.From(region, pool + "\n" + key), null, null, false);
            if (cache.Guest == null) cache.Guest = region + ":" + Guid.NewGuid();
            return new IdentityState(cache.Guest, null, null, false);
        }

        internal string CachedIdentityId { get { return identityId; } }

        // Off the main thread only: an override may wait for the main thread.
        internal string GetIdentityId()
        {
            lock (refreshing)
            {
                if (!current)
                {
                    current = true;
                    IdentityState state = RefreshIdentity();
                    if (state == null || string.IsNullOrEmpty(state.IdentityId))
                    {
                        current = false;
                        throw new Exception("NotAuthorizedException: no identity for the given logins");
                    }
                    identityId = cache.Id = state.IdentityId;
                    JsonFiles.Save(cacheFile, cache);
                }
                return identityId;
            }
        }
    }
}
