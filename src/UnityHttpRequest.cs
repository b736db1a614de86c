/*
 * Carries out an HttpRequest with UnityWebRequest: Request builds the web request from the base
 * class's URL, method, body and headers and runs it as a coroutine. AsyncRequest then copies the
 * outcome back before calling OnComplete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class UnityHttpRequest : HttpRequest
{
   
    protected override void Request()
    {
        var downloadHandler = new DownloadHandlerBuffer();
        var uploadHandler =
            (RequestBody == null ? null : new UploadHandlerRaw(RequestBody));

        var request = new UnityWebRequest
        (
            Url,
            Method.ToString().ToUpper(),
            downloadHandler,
            uploadHandler
        );

        foreach (var kv in RequestHeaders)
        {
            request.SetRequestHeader(kv.Key, kv.Value);
        }

        // Coroutines need a running MonoBehaviour, so the HttpHelper singleton hosts this one.
        MonoSingleton<HttpHelper>.Instance.StartCoroutine(AsyncRequest(request));
    }

    private System.Collections.IEnumerator AsyncRequest(UnityWebRequest request)
    {
        // The using block disposes the web request only after OnComplete returns.
        using (request)
        {
            PrepareRequestState();

            yield return request.SendWebRequest();

            if (request.isNetworkError)
            {
                State = HttpRequestState.NETWORK_ERROR;
            }
            else if (request.isHttpError)
            {
                State = HttpRequestState.HTTP_ERROR;
            }
            else
            {
                State = HttpRequestState.SUCCESS;
            }

            // Response fields are copied for every state, so an HTTP error such as 503 still
            // exposes its code and body to callers.
            ResponseCode = (int)request.responseCode;
            ResponseHeaders = request.GetResponseHeaders();
            ResponseBytes = request.downloadHandler.data;
            ErrorMessage = request.error;

            OnComplete();
        }
    }

    protected override void RunOnMainThread(Action func)
    {
        UnityThreadDispatcher.RunOnMainThread(func);
    }
}
