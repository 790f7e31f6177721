// Stand-in for BestHTTP's HTTPRequest, HTTPResponse and HTTPManager over HttpClient; callbacks run on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP {
    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPResponse {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        /// <summary>
        /// A 304 counts as failure in this stub; BestHTTP's IsSuccess also accepts 304.
        /// </summary>
        public bool IsSuccess { get { return StatusCode >= 200 && StatusCode < 300; } }
        public string DataAsText { get { return System.Text.Encoding.UTF8.GetString(Data); } }
    }

    public class HTTPRequest {
        internal readonly OnRequestFinishedDelegate callback;
        public Uri Uri { get; }
        public HTTPRequestStates State { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public Exception Exception { get; internal set; }
        public bool EnableTimoutForStreaming { get; set; }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) {
            Uri = uri;
            this.callback = callback;
        }

        public HTTPRequest Send() {
            HTTPManager.SendRequest(this);
            return this;
        }
    }

    public static class HTTPManager {
        static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        static readonly HashSet<HTTPRequest> _queue = new HashSet<HTTPRequest>();

        internal static void SendRequest(HTTPRequest request) {
            lock (_queue) _queue.Add(request);
            request.State = HTTPRequestStates.Processing;
            Task.Run(async () => {
                try {
                    using HttpResponseMessage message = await _client.GetAsync(request.Uri);
                    request.Response = new HTTPResponse { StatusCode = (int)message.StatusCode, Data = await message.Content.ReadAsByteArrayAsync() };
                    request.State = HTTPRequestStates.Finished;
                } catch (Exception e) {
                    request.Exception = e;
                    // Every failure, a timeout included, ends in Error here; BestHTTP reports
                    // timeouts as TimedOut or ConnectionTimedOut.
                    request.State = HTTPRequestStates.Error;
                }
                PlayerLoop.Post(() => {
                    lock (_queue) if (!_queue.Remove(request)) return;
                    request.callback?.Invoke(request, request.Response);
                });
            });
        }

        /// <summary>Drops every request not yet handed back; their callbacks never run.</summary>
        public static void ClearRequestQueue() {
            lock (_queue) {
                foreach (HTTPRequest request in _queue) request.State = HTTPRequestStates.Aborted;
                _queue.Clear();
            }
        }
    }
}
