using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the web requests and hosts their coroutines. A request with a body is a POST, one
/// without is a GET.
/// </summary>
public class HttpHelper : MonoSingleton<HttpHelper>
{
    public HttpRequest CreateWebRequest(string url, Action<HttpRequest> callback, byte[] body, Dictionary<string, string> headers, string contentType)
    {
        var request = new UnityHttpRequest();
        request.Url = url;
        request.Callback = callback;
        request.RequestBody = body;
        request.Method = body == null ? HttpRequest.RequestMethod.Get : HttpRequest.RequestMethod.Post;
        if (headers != null)
        {
            foreach (var kv in headers)
            {
                request.RequestHeaders[kv.Key] = kv.Value;
            }
        }
        if (!string.IsNullOrEmpty(contentType))
        {
            request.RequestHeaders["content-type"] = contentType;
        }
        return request;
    }
}
