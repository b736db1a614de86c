using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// One HTTP exchange. A subclass sends it (Request) and fills the response fields; the callback
/// always runs later on the main thread, never inside StartRequest.
/// </summary>
public abstract class HttpRequest
{
    public enum RequestMethod
    {
        Get,
        Post
    }

    public string Url { get; set; }
    public RequestMethod Method { get; set; }
    public byte[] RequestBody { get; set; }
    public Dictionary<string, string> RequestHeaders { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    public Action<HttpRequest> Callback { get; set; }

    public CompressionAlgorithm RequestCompression { get; set; }
    public CompressionAlgorithm ResponseDecompression { get; set; }

    public HttpRequestState State { get; protected set; }
    public int ResponseCode { get; protected set; }
    public Dictionary<string, string> ResponseHeaders { get; protected set; }
    public byte[] ResponseBytes { get; protected set; }
    public string ErrorMessage { get; protected set; }

    public bool IsSuccess => State == HttpRequestState.SUCCESS;
    public bool IsError => State == HttpRequestState.HTTP_ERROR || State == HttpRequestState.NETWORK_ERROR;
    public bool IsNetworkError => State == HttpRequestState.NETWORK_ERROR;
    public bool IsRequesting => State == HttpRequestState.STARTED;

    public int ResponseTimeMs { get; private set; }

    public Task RequestTask => completion.Task;

    private TaskCompletionSource<bool> completion = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
    private Stopwatch timer = new Stopwatch();
    private string response;

    /// <summary>
    /// The path part of Url, without host and query. "http://host:5080/shared/1/NULL" gives
    /// "/shared/1/NULL".
    /// </summary>
    public string Path
    {
        get
        {
            Uri uri;
            return Uri.TryCreate(Url, UriKind.Absolute, out uri) ? uri.AbsolutePath : Url;
        }
    }

    /// <summary>
    /// The body as text, decompressed per ResponseDecompression; "" when there is no body. A body
    /// that is not compressed after all is taken as it is.
    /// </summary>
    public string Response
    {
        get
        {
            if (response == null)
            {
                response = ResponseBytes == null ? "" : Encoding.UTF8.GetString(Decompress(ResponseBytes, ResponseDecompression));
            }
            return response;
        }
    }

    protected abstract void Request();

    protected abstract void RunOnMainThread(Action func);

    public void StartRequest()
    {
        if (RequestCompression != CompressionAlgorithm.None && RequestBody != null)
        {
            RequestBody = Compress(RequestBody, RequestCompression);
            RequestHeaders["content-encoding"] = EncodingName(RequestCompression);
        }
        if (ResponseDecompression != CompressionAlgorithm.None)
        {
            RequestHeaders["accept-encoding"] = EncodingName(ResponseDecompression);
        }
        State = HttpRequestState.STARTED;
        Request();
    }

    protected void PrepareRequestState()
    {
        State = HttpRequestState.STARTED;
        ResponseCode = 0;
        ResponseHeaders = null;
        ResponseBytes = null;
        ErrorMessage = null;
        response = null;
        timer.Restart();
    }

    protected void OnComplete()
    {
        timer.Stop();
        ResponseTimeMs = (int)timer.ElapsedMilliseconds;
        RunOnMainThread(() =>
        {
            try
            {
                Callback?.Invoke(this);
            }
            finally
            {
                completion.TrySetResult(true);
            }
        });
    }

    private static string EncodingName(CompressionAlgorithm algorithm)
    {
        return algorithm == CompressionAlgorithm.Brotli ? "br" : "gzip";
    }

    private static byte[] Compress(byte[] data, CompressionAlgorithm algorithm)
    {
        using (var output = new MemoryStream())
        {
            using (Stream stream = algorithm == CompressionAlgorithm.Brotli
                ? (Stream)new BrotliStream(output, CompressionLevel.Fastest)
                : new GZipStream(output, CompressionLevel.Fastest))
            {
                stream.Write(data, 0, data.Length);
            }
            return output.ToArray();
        }
    }

    private static byte[] Decompress(byte[] data, CompressionAlgorithm algorithm)
    {
        if (algorithm == CompressionAlgorithm.None || data.Length == 0)
            return data;
        // A gzip stream starts with 1f 8b; anything else came back uncompressed.
        if (algorithm == CompressionAlgorithm.Gzip && (data.Length < 2 || data[0] != 0x1f || data[1] != 0x8b))
            return data;
        try
        {
            using (var input = new MemoryStream(data))
            using (Stream stream = algorithm == CompressionAlgorithm.Brotli
                ? (Stream)new BrotliStream(input, CompressionMode.Decompress)
                : new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                stream.CopyTo(output);
                return output.ToArray();
            }
        }
        catch (InvalidDataException)
        {
            return data;
        }
    }
}
