using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MonoSingletonTests
{
    [Fact]
    public void FirstInstanceClaimsAndSurvivesSceneLoadWhileDuplicateDestroysItself()
    {
        TestWorld.Begin(boot: false);
        var first = new GameObject("Currencies").AddComponent<CurrencyManager>();
        Assert.Same(first, CurrencyManager.Instance);

        var duplicate = new GameObject("Duplicate").AddComponent<CurrencyManager>();
        PlayerLoop.Step();
        Assert.True(duplicate == null);
        Assert.Same(first, CurrencyManager.Instance);

        SceneManager.LoadScene("menu");
        PlayerLoop.Step();
        Assert.True(first != null);
        Assert.Same(first, CurrencyManager.Instance);
    }

    [Fact]
    public void SingletonThatIsNotKeptIsDestroyedBySceneLoad()
    {
        TestWorld.Begin(boot: false);
        var notifications = new GameObject("Notifications").AddComponent<NotificationManager>();
        Assert.Same(notifications, NotificationManager.Instance);
        SceneManager.LoadScene("menu");
        PlayerLoop.Step();
        Assert.True(notifications == null);
        Assert.True(NotificationManager.Instance != null);
    }
}
