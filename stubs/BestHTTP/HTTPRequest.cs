// Stand-in for BestHTTP (HTTPRequest, HTTPResponse), on HttpClient
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post, Put, Patch }

    public enum HTTPRequestStates { Initial, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    public class HTTPRequest
    {
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        readonly Uri _uri;
        readonly HTTPMethods _method;
        readonly OnRequestFinishedDelegate _callback;
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }
        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback) { _uri = uri; _method = method; _callback = callback; }

        public byte[] RawData { get; set; }
        public HTTPRequestStates State { get; private set; }
        public Exception Exception { get; private set; }

        public void AddField(string name, string value) { _fields.Add(new KeyValuePair<string, string>(name, value)); }
        public void AddHeader(string name, string value) { _headers.Add(new KeyValuePair<string, string>(name, value)); }

        public HTTPRequest Send()
        {
            var msg = new HttpRequestMessage(new HttpMethod(_method.ToString().ToUpperInvariant()), Engine.WebUrl(_uri.AbsoluteUri));
            if (RawData != null) msg.Content = new ByteArrayContent(RawData);
            else if (_fields.Count > 0) msg.Content = new FormUrlEncodedContent(_fields);
            foreach (var h in _headers)
                if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value))
                {
                    if (msg.Content == null) msg.Content = new ByteArrayContent(new byte[0]);
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            State = HTTPRequestStates.Processing;
            Engine.Async(() =>
            {
                HTTPResponse response = null;
                Exception error = null;
                var state = HTTPRequestStates.Finished;
                try
                {
                    using (var r = Client.SendAsync(msg).GetAwaiter().GetResult())
                        response = new HTTPResponse((int)r.StatusCode, r.ReasonPhrase, r.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult());
                }
                catch (Exception e)
                {
                    error = e;
                    // A timeout shows as TimedOut and any other failure as Error, so this stub
                    // never reports ConnectionTimedOut or Aborted as BestHTTP can.
                    state = e is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
                }
                Engine.Post(() =>
                {
                    State = state;
                    Exception = error;
                    if (_callback != null) _callback(this, response);
                });
            });
            return this;
        }
    }

    public class HTTPResponse
    {
        internal HTTPResponse(int statusCode, string message, byte[] data) { StatusCode = statusCode; Message = message; Data = data; }

        public int StatusCode { get; private set; }
        public string Message { get; private set; }
        public byte[] Data { get; private set; }
        public string DataAsText { get { return System.Text.Encoding.UTF8.GetString(Data); } }
        public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
    }
}
