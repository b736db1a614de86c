/*
 * On start, requests news from the backend. On success it replaces the item list with one prefab
 * instance per entry deserialized from the JSON response, then raises OnNewsRequested.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

public class NewsViewController : MonoBehaviour
{
    public static Action OnNewsRequested;
    public Transform itemRoot;
    public GameObject itemPrefab;
    public void Start()
    {
        LoadNews();
    }

    void LoadNews()
    {
        Backend.Instance.GetNews((request) =>
        {
            if (request.IsSuccess)
            {
                // Items are cleared only on success, so a failed request leaves the previous list
                // on screen.
                GameManager.ClearChildren(itemRoot);
                Debug.Log(request.Response);
                List<NewsData> news = JsonConvert.DeserializeObject<List<NewsData>>(request.Response);
                for (int i = 0; i < news.Count; ++i)
                {
                    Debug.Log(news[i]);
                    var go = Instantiate(itemPrefab, itemRoot);
                    var itemHelper = go.GetComponent<NewsItemHelper>();
                    itemHelper.SetData(news[i]);
                }
                // NewsChecker listens for this to hide its news indicator.
                OnNewsRequested?.Invoke();
            }
        });
    }

    public void OnDiscordButton()
    {
        Application.OpenURL("https://chat.example/invite");
    }
}
