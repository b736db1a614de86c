// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest: sends the request for real over System.Net.Http.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> responseHeaders;
        volatile bool done;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone => done;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;

        public Dictionary<string, string> GetResponseHeaders() => responseHeaders;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation(this);
            Task.Run(Exchange);
            return op;
        }

        async Task Exchange()
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data ?? new byte[0]);
                    if (uploadHandler.contentType != null)
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
                }
                foreach (var kv in requestHeaders)
                {
                    if (kv.Key.StartsWith("content-", StringComparison.OrdinalIgnoreCase))
                    {
                        if (message.Content == null) continue;
                        message.Content.Headers.Remove(kv.Key);
                        message.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    }
                    else message.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                }
                using (var response = await client.SendAsync(message))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync();
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    foreach (var h in response.Headers.Concat(response.Content.Headers))
                        headers[h.Key] = string.Join(", ", h.Value);
                    responseHeaders = headers;
                    responseCode = (long)response.StatusCode;
                    downloadHandler?.Receive(body);
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                responseCode = 0;
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
            }
            done = true;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone => webRequest.isDone;
    }

    public abstract class DownloadHandler
    {
        protected byte[] bytes;
        public byte[] data => bytes;
        internal void Receive(byte[] body) => bytes = body;
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }
}
