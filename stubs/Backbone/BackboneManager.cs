// Stand-in for the Backbone SDK's BackboneManager: initializes the client for a game id and hosts it on a kept
// GameObject whose Update ticks the service clock, the hub and the match controller.
using Nornevia.Backbone;
using Nornevia.Backbone.Core;
using UnityEngine;

public class BackboneManager : MonoBehaviour
{
    public static BackboneClient Client { get; private set; }
    public static MonoBehaviour Instance { get; private set; }
    public static bool IsInitialized => Client != null;
    public static bool IsUserLoggedIn => Client != null && Client.User != null;

    // Fails for a game id that the service does not know.
    public static AsyncOperation<bool> Initialize(BackboneClientSetting setting)
    {
        return new AsyncOperation<bool>(() =>
        {
            if (setting == null || !BackboneServer.Instance.KnowsGame(setting.gameId))
            {
                Debug.LogError("Backbone: the service knows no game '" + setting?.gameId + "'.");
                return false;
            }
            if (Instance == null)
            {
                var host = new GameObject("BackboneManager");
                DontDestroyOnLoad(host);
                Instance = host.AddComponent<BackboneManager>();
            }
            if (Client == null) Client = new BackboneClient();
            return true;
        });
    }

    // Entering play mode clears the statics, as Unity's domain reload does.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    static void ResetStatics()
    {
        Client = null;
        Instance = null;
    }

    private void Update()
    {
        if (Client != null) Client.Tick();
    }
}
