// Stand-in for Unity's WWW and WWWForm over HttpClient; a coroutine waits on it with `yield return`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
    public class WWWForm {
        internal readonly List<Action<MultipartFormDataContent>> parts = new List<Action<MultipartFormDataContent>>();

        public void AddField(string fieldName, string value) {
            parts.Add(content => content.Add(new StringContent(value), fieldName));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) {
            parts.Add(content => content.Add(new ByteArrayContent(contents), fieldName, fileName ?? "file.dat"));
        }
    }

    public class WWW : CustomYieldInstruction {
        static readonly HttpClient _client = new HttpClient();
        volatile bool _done;
        long _received, _length;

        public byte[] bytes { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return _done; } }
        public float progress { get { return _done ? 1f : _length > 0 ? (float)_received / _length : 0f; } }
        public override bool keepWaiting { get { return !_done; } }

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form) {
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (form != null) {
                MultipartFormDataContent content = new MultipartFormDataContent();
                foreach (Action<MultipartFormDataContent> part in form.parts) part(content);
                request.Content = content;
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request) {
            try {
                using HttpResponseMessage response = await _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                _length = response.Content.Headers.ContentLength ?? 0;
                MemoryStream body = new MemoryStream();
                using (Stream stream = await response.Content.ReadAsStreamAsync()) {
                    byte[] buffer = new byte[16384];
                    int n;
                    while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0) {
                        body.Write(buffer, 0, n);
                        _received += n;
                    }
                }
                bytes = body.ToArray();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            } catch (Exception e) {
                error = e.Message;
                bytes = new byte[0];
            }
            _done = true;
        }
    }
}
