/*
 * Shows the news indicator while the user's available news version is above the seen version. It
 * checks again on each backend update and hides the indicator when the news view reports that it
 * has loaded news.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NewsChecker : MonoBehaviour
{
    public GameObject displayRoot;
    // Start is called before the first frame update
    void Start()
    {
        CheckNews();
        Backend.OnBackendUpdate += OnUserUpdate;
        NewsViewController.OnNewsRequested += OnNewsRequested;
    }

    void OnDestroy()
    {
        Backend.OnBackendUpdate -= OnUserUpdate;
        NewsViewController.OnNewsRequested -= OnNewsRequested;
    }

    void OnUserUpdate()
    {
        CheckNews();
    }

    void CheckNews()
    {
        bool newsAvailable = User.Me.AvailableNewsVersion > User.Me.NewsVersion;
        displayRoot?.SetActive(newsAvailable);
    }

    void OnNewsRequested()
    {
        displayRoot?.SetActive(false);
    }

}
