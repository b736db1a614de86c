/*
 * Handles the end of a round and provides a list shuffle helper. On start, the manager resets the
 * static roundEnd flag and subscribes to the game-end event. Four seconds after that event,
 * DisplayResults reads winners and losers from the verified Quantum frame, hides player visuals
 * and the game UI, and builds one result entry per player for the round results view. After the
 * view's duration plus one second, it tells the room manager the round has finished.
 */
using Quantum;
using System.Collections.Generic;
using UnityEngine;
using BrivoBex;

internal static class ListExtension
{
    /// <summary>
    /// A single generator shared by every shuffle, created once for the class.
    /// </summary>
    private static System.Random rng = new System.Random();

    /// <summary>
    /// Fisher-Yates shuffle in place: n walks down from Count-1 to 1, and each step swaps element n
    /// with a random index from 0 to n inclusive. Lists with zero or one element are left
    /// unchanged.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}

public class GameManager : MonoSingleton<GameManager>
{
    /// <summary>
    /// Static, so it is shared by all instances; Start sets it false and DisplayResults sets it
    /// true.
    /// </summary>
    public static bool roundEnd = false;
    public GameObject roundResults;
    public override bool DontDestroy()
    {
        return false;
    }

    private void Start()
    {
        roundEnd = false;
     
        QuantumUnityStaticDispatcherAdapter<QuantumUnityEventDispatcher, EventBase>.Subscribe<EventGameEnd>(this, (EventGameEnd e) =>
        {
            OnRoundFinished(e.RoundNumber);
        });
    }

    public void OnRoundFinished(int roundNumber)
    {
        GetComponent<ActionHandler>().Delay(4).Func(gameObject, (go) =>
        {
            DisplayResults(roundNumber);
        });
    }

    void LateUpdate()
    {
        
    }

    /// <summary>
    /// Collects the children into a list first, so destroying them is kept apart from walking
    /// root's child indices.
    /// </summary>
    public static void ClearChildren(Transform root)
    {
        List<GameObject> childs = new List<GameObject>();
        for (int i = 0; i < root.childCount; i++)
        {
            childs.Add(root.GetChild(i).gameObject);
        }

        for (int i = 0; i < childs.Count; i++)
        {
            Destroy(childs[i]);
        }
    }


    unsafe void DisplayResults(int roundNumber)
    {
        roundEnd = true;

        //Close game logic and visuals 
        Frame f = QuantumRunner.Default.Game.Frames.Verified;

        // Winners are added to results before losers, so with a single winner results[0] is that
        // winner.
        QList<PlayerRef> winners = f.ResolveList(f.Global->Winners);
        QList<PlayerRef> losers = f.ResolveList(f.Global->Losers);
        ActionHandler handler = GetComponent<ActionHandler>();

        foreach (PlayerVisualController controller in GameObject.FindObjectsOfType<PlayerVisualController>())
        {
            controller.gameObject.SetActive(false);
        }

        MonoSingleton<UIController>.Instance.gameObject.SetActive(false);

        roundResults.SetActive(true);
      
        List<ResultData> results = new List<ResultData>();
        for (int i = 0; i < winners.Count; i++)
        {
            RuntimePlayer player = f.GetRunTimePlayer(winners[i]);
            ResultData data = new ResultData();
            data.playerID = winners[i];
            data.playerName = player.Nickname;
            data.playerSkin = player.SkinID;
            data.animationID = player.AnimationID;
            data.playerColor = player.colorID;
            data.qualified = true;
            data.isBot = player.IsBot;
            // Copies exactly four emote slots from the runtime player.
            data.emotes = new int[4];
            for (int e = 0; e < 4; e++)
            {
                data.emotes[e] = player.Emotes[e];
            }
            results.Add(data);
        }
        for (int i = 0; i < losers.Count; i++)
        {
            RuntimePlayer player = f.GetRunTimePlayer(losers[i]);
            ResultData data = new ResultData();
            data.playerID = losers[i];
            data.playerSkin = player.SkinID;
            data.playerColor = player.colorID;
            data.animationID = player.AnimationID;
            data.qualified = false;
            data.playerName = player.Nickname;
            data.isBot = player.IsBot;
            data.emotes = new int[4];
            for (int e = 0; e < 4; e++)
            {
                data.emotes[e] = player.Emotes[e];
            }
            results.Add(data);
        }

        // Used as the delay when there is a single winner; with several winners, InitRound returns
        // the duration instead.
        float waitForResultScene = 5;

        if (winners.Count == 1)
        {
            roundResults.GetComponent<RoundResultVisualController>().InitWinner(results[0]);
        }
        else
        {
            // Shuffling mixes winners and losers before the list goes to InitRound.
            results.Shuffle();
            waitForResultScene = roundResults.GetComponent<RoundResultVisualController>().InitRound(results);
        }

        // A 5-second results view gives a 6-second delay before the room manager is notified.
        handler.Delay(waitForResultScene+1).Func(gameObject, (go2) =>
        {
            MultiplayerRoomManager.Instance.OnRoundFinished(roundNumber);
        });      
    }
}
