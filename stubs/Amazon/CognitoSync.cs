// Stand-in for the AWS SDK: Cognito Sync (datasets kept on the phone per identity, synchronised with the server's copy)
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Amazon.CognitoIdentity;
using Amazon.Runtime.Internal;
using Amazon.Runtime.Internal.Util;
using Amazon.Util;
using UnityEngine;

namespace Amazon.CognitoSync
{
    public class AmazonCognitoSyncConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
    }
}

namespace Amazon.CognitoSync.SyncManager
{
    public class CognitoSyncManager
    {
        internal readonly CognitoAWSCredentials Credentials;
        internal string LocalId; // whose records the phone holds; follows the identity when a sync finds it changed

        public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config)
        {
            Credentials = credentials;
            LocalId = credentials.CachedIdentityId ?? "unknown";
        }

        public Dataset OpenOrCreateDataset(string datasetName) { return new Dataset(datasetName, this); }
    }

    /// <summary>
    /// Both events carry no data, unlike the SDK, whose success event lists the updated records and
    /// whose failure event holds the exception.
    /// </summary>
    public class SyncSuccessEvent : EventArgs { }

    public class SyncFailureEvent : EventArgs { }

    internal class Record
    {
        public string Value { get; set; }
        public DateTime Modified { get; set; }
        public bool Dirty { get; set; }
    }

    public class Dataset
    {
        public delegate bool DatasetMergedDelegate(Dataset dataset, List<string> datasetNames);
        public event EventHandler<SyncSuccessEvent> OnSyncSuccess;
        public event EventHandler<SyncFailureEvent> OnSyncFailure;
        /// <summary>
        /// Nothing here ever invokes OnDatasetMerged, while the SDK calls it when a sync finds
        /// datasets merged into this one.
        /// </summary>
        public DatasetMergedDelegate OnDatasetMerged;

        readonly string name;
        readonly CognitoSyncManager manager;

        internal Dataset(string name, CognitoSyncManager manager) { this.name = name; this.manager = manager; }

        string LocalFile { get { return JsonFiles.Local("cognito", Ids.FileName(manager.LocalId), name + ".json"); } }

        Dictionary<string, Record> Records() { return JsonFiles.Load<Dictionary<string, Record>>(LocalFile); }

        public string Get(string key)
        {
            Record r;
            return Records().TryGetValue(key, out r) ? r.Value : null;
        }

        public long GetSizeInBytes(string key)
        {
            Record r;
            return Records().TryGetValue(key, out r) ? Encoding.UTF8.GetByteCount(key) + Encoding.UTF8.GetByteCount(r.Value ?? "") : 0;
        }

        public void Put(string key, string value)
        {
            var records = Records();
            records[key] = new Record { Value = value, Modified = DateTime.UtcNow, Dirty = true };
            JsonFiles.Save(LocalFile, records);
        }

        public void ClearAllDelegates() { OnSyncSuccess = null; OnSyncFailure = null; OnDatasetMerged = null; }

        // The identity is resolved off the main thread; the merge and the events follow on it in a later frame.
        public void Synchronize()
        {
            Engine.Async(() =>
            {
                string id = null;
                Exception error = ServiceCall.Run(() => id = manager.Credentials.GetIdentityId());
                Engine.Post(() =>
                {
                    if (error == null) error = ServiceCall.Run(() => Merge(id));
                    if (error == null) { if (OnSyncSuccess != null) OnSyncSuccess(this, new SyncSuccessEvent()); }
                    else if (OnSyncFailure != null) OnSyncFailure(this, new SyncFailureEvent());
                });
            });
        }

        // Unsynced local changes go up, the server's newer records come down; a record changed on both sides: last writer wins.
        void Merge(string id)
        {
            if (id != manager.LocalId)
            {
                string from = JsonFiles.Local("cognito", Ids.FileName(manager.LocalId)), to = JsonFiles.Local("cognito", Ids.FileName(id));
                if (Directory.Exists(from) && !Directory.Exists(to)) Directory.Move(from, to);
                manager.LocalId = id;
            }
            var local = Records();
            string serverFile = JsonFiles.Server("cognito", Ids.FileName(id), name + ".json");
            var server = JsonFiles.Load<Dictionary<string, Record>>(serverFile);
            foreach (var s in server)
            {
                Record l;
                if (!local.TryGetValue(s.Key, out l) || !l.Dirty || s.Value.Modified > l.Modified) local[s.Key] = s.Value;
            }
            foreach (var l in local)
                if (l.Value.Dirty) { l.Value.Dirty = false; server[l.Key] = l.Value; }
            JsonFiles.Save(serverFile, server);
            JsonFiles.Save(LocalFile, local);
        }
    }
}
