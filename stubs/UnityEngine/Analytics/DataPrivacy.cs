// Stand-in for Unity Analytics' DataPrivacy: there is no analytics service here, so fetching the privacy page URL fails, on the next frame as a web reply would.
using System;

namespace UnityEngine.Analytics
{
    public static class DataPrivacy
    {
        public static void FetchPrivacyUrl(Action<string> success, Action<string> failure = null)
        {
            var go = new GameObject("DataPrivacy");
            Object.DontDestroyOnLoad(go);
            go.AddComponent<Reply>().failure = failure;
        }

        class Reply : MonoBehaviour
        {
            internal Action<string> failure;

            void Update()
            {
                var f = failure;
                failure = null;
                Destroy(gameObject);
                f?.Invoke("Analytics service is not available");
            }
        }
    }
}
