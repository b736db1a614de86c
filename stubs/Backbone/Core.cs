// Stand-in for the Backbone SDK's core types: the yieldable AsyncOperation, the client setting asset, the server clock and the image cache.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

namespace Nornevia.Backbone.Core
{
    // A request to the service: yielded from a coroutine or started with Run. Its answer comes a frame later at the
    // earliest, as from a server; the callbacks run then, result first.
    public class AsyncOperation<T> : IEnumerator
    {
        readonly Func<bool> isReady;
        readonly Func<T> work;
        Action<T> onResult;
        Action onFinish;
        bool waited;

        public AsyncOperation(Func<T> work) : this(null, work) { }

        internal AsyncOperation(Func<bool> isReady, Func<T> work)
        {
            this.isReady = isReady;
            this.work = work;
        }

        public T ReturnValue { get; private set; }
        public bool IsDone { get; private set; }
        public object Current => null;

        public AsyncOperation<T> FinishCallback(Action callback)
        {
            onFinish += callback;
            return this;
        }

        public AsyncOperation<T> ResultCallback(Action<T> callback)
        {
            onResult += callback;
            return this;
        }

        public void Run(MonoBehaviour host)
        {
            host.StartCoroutine(this);
        }

        public bool MoveNext()
        {
            if (IsDone) return false;
            if (!waited || (isReady != null && !isReady()))
            {
                waited = true;
                return true;
            }
            IsDone = true;
            ReturnValue = work();
            onResult?.Invoke(ReturnValue);
            onFinish?.Invoke();
            return false;
        }

        public void Reset() { }
    }

    public class BackboneClientSetting : ScriptableObject
    {
        public string gameId;
    }

    public static class ServerTime
    {
        public static DateTime UtcNow => DateTime.UtcNow;
    }

    // Images by URL, fetched over HTTP once and kept. The texture has the size a PNG header gives (pixels are not kept).
    public static class ResourceCache
    {
        static readonly HttpClient http = new HttpClient();
        static readonly Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

        public static AsyncOperation<Texture2D> LoadResourceTextureFromCacheOrUrl(string url, int version, bool useCache)
        {
            string key = url + "#" + version;
            if (useCache && cache.TryGetValue(key, out var cached))
                return new AsyncOperation<Texture2D>(() => cached);
            if (!Uri.TryCreate(url, UriKind.Absolute, out _))
                return new AsyncOperation<Texture2D>(() => null);
            Task<byte[]> download = http.GetByteArrayAsync(url);
            return new AsyncOperation<Texture2D>(() => download.IsCompleted, () =>
            {
                if (download.Status != TaskStatus.RanToCompletion) return null;
                byte[] b = download.Result;
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                var texture = png
                    ? new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23])
                    : new Texture2D(1, 1);
                texture.name = url;
                cache[key] = texture;
                return texture;
            });
        }
    }
}
