// Stand-in for the AWS SDK: runtime (credentials base, service results, regions) and the server's file helpers
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Amazon
{
    public class RegionEndpoint
    {
        public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");
        internal readonly string SystemName;
        RegionEndpoint(string name) { SystemName = name; }
    }
}

namespace Amazon.Runtime
{
    public abstract class AWSCredentials { }

    public delegate void AmazonServiceCallback<TRequest, TResponse>(AmazonServiceResult<TRequest, TResponse> result);

    public class AmazonServiceResult<TRequest, TResponse>
    {
        public TResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }
    }
}

namespace Amazon.Runtime.Internal
{
    // Service calls run in a later frame (Engine.Post); Run turns a failure (or no network) into the result's Exception.
    internal static class ServiceCall
    {
        public static Exception Run(Action work)
        {
            try
            {
                if (Application.internetReachability == NetworkReachability.NotReachable) throw new System.Net.WebException("Unable to connect to the remote server");
                work();
                return null;
            }
            catch (Exception e) { return e; }
        }
    }
}

namespace Amazon.Runtime.Internal.Util
{
    internal static class Ids
    {
        // An id shaped like Cognito's: "<region>:<guid>", the guid taken from a hash of the text.
        public static string From(string region, string text)
        {
            byte[] h = SHA256.HashData(Encoding.UTF8.GetBytes(text));
            return region + ":" + new Guid(h.AsSpan(0, 16)).ToString();
        }

        public static string FileName(string id) { return Uri.EscapeDataString(id); }
    }
}

namespace Amazon.Util
{
    // JSON files in the phone's data folder (local caches) and the servers' folder (the service's storage).
    internal static class JsonFiles
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
        static readonly object gate = new object();

        public static string Local(params string[] parts) { return Path.Combine(Engine.DataPath, "aws", Path.Combine(parts)); }
        public static string Server(params string[] parts) { return Path.Combine(Engine.ServerDataPath, "aws", Path.Combine(parts)); }

        public static T Load<T>(string path) where T : new()
        {
            lock (gate) return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), options) : new T();
        }

        public static void Save(string path, object value)
        {
            lock (gate)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                string tmp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(tmp, JsonSerializer.Serialize(value, options));
                File.Move(tmp, path, true);
            }
        }
    }
}
