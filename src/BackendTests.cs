using System;
using System.Collections.Generic;
using GameAnalyticsSDK;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

// ReSharper disable once CheckNamespace
public class BackendTests : MonoBehaviour
{
    /// <summary>
    /// Developer panel; each public method is wired to a button that fires one backend call and
    /// logs or refreshes the shown user data.
    /// </summary>
    public bool useGoogleLogin = false;

    public bool stressTest = false;
    private bool stressRequestOn = false;

    public TextMeshProUGUI      userNameText;
    public TextMeshProUGUI      friendsText;
    public TextMeshProUGUI      xpText;

    public TMP_InputField       userNameInput;
    public TMP_InputField       friendInput;
    /// <summary>
    /// Set by InitTxnSteam and read by FinalizeTxnSteam, so init must succeed first.
    /// </summary>
    private ulong               orderId = 0;

    void Awake()
    {
        InitGooglePlay();

        // Substring(6) drops the six-character prefix before parsing; the remaining digits must
        // fit a ulong.
        Debug.Log(Convert.ToUInt64("steam_123456789012345678".Substring(6)));
    }

    public void InitTxnSteam()
    {
        MonoSingleton<Backend>.Instance.InitSteamTxnV2(
            "gem_pack1", 
            (req) =>
            {
                if (req.IsSuccess)
                {
                    orderId = Convert.ToUInt64(req.Response);
                    Debug.Log("ORDER ID: " + orderId);
                }
                else
                {
                    Debug.LogError("ERROR INIT STEAM TXN!");
                }
            });
    }

    public void NegativeSkinDropPurchase()
    {
        // Sends a large count to check how the server treats an out-of-range skin drop request.
        MonoSingleton<Backend>.Instance.SkinDrop(
            "RARE",
            27777777,
            (req) =>
            {
                if (req.IsSuccess)
                {
                    Debug.Log("SUCCESSFUL NEGATIVE COUNT SKIN DROP!");
                }
            });
    }

    public void FinalizeTxnSteam()
    {
        MonoSingleton<Backend>.Instance.FinalizeSteamTxnV2(
            orderId.ToString(),
            (req) =>
            {
                if (req.IsSuccess)
                {
                    for (int i = 0; i < User.Me.Rewards.Count; i++)
                    {
                        Debug.Log(User.Me.Rewards[i].TypeInfo + ": " + User.Me.Rewards[i].Amount);
                    }
                }
                else
                {
                    Debug.LogError("ERROR FLZ STEAM TXN!");
                }
            });
    }

    public void GetSteamPrices()
    {
        MonoSingleton<Backend>.Instance.GetSteamPurchasePrices(
            (req) =>
            {
                if (req.IsSuccess)
                {
                    Debug.Log(req.Response);
                    List<SteamPurchasePrice> prices = req.Response.ParseJson<List<SteamPurchasePrice>>();

                    for (int i = 0; i < prices.Count; i++)
                    {
                        Debug.Log(prices[i].currency);
                        Debug.Log(prices[i].priceInCents);
                        Debug.Log(prices[i].purchaseName);
                    }
                }
            });
    }

    public void PurchaseIAP()
    {
        MonoSingleton<Backend>.Instance.GiveCurrency("gems", 1000, (req) =>
        {
            if (req.IsSuccess)
            {
                Debug.Log("SUCCESSFULLY GAVE CURRENCY");
            }
        });
    }

    public void ClaimBPReward()
    {
        ClaimPassRewardRequest request = new ClaimPassRewardRequest();
        request.TierIndex = 0;
        request.IsPremium = false;

        MonoSingleton<Backend>.Instance.ClaimPassRewardV2(request, (req) =>
        {
            if (req.IsSuccess)
            {
                Debug.Log("SUCCESS CLAIM BP REWARD");
            }
        });
    }

    public void InitFB()
    {

    }

    void FacebookInitCallback()
    {


    }

    public void FBLogin()
    {

    }

    public void FBLogout()
    {

    }

    public void PrintFBUserID()
    {

    }

    public void FBLoginExpress()
    {
        
    }

    void Update()
    {
        // Only one stress request is in flight at a time; the next is sent on the frame after the
        // response arrives.
        if(stressTest && !stressRequestOn)
        {
            stressRequestOn = true;

            MonoSingleton<Backend>.Instance.CacheStress((req) =>
            {
                Debug.Log("stressResponse");

                stressRequestOn = false;
            });
        }

        if (Input.GetKeyDown(KeyCode.B))
        {
            // Press B to log timing for the "skin_purchase" balance against current UTC time.
            BackendBalance balance = User.Me.GetBalanceDef("skin_purchase");

            Debug.Log("Seconds since: " + balance.SecondsSince);
            Debug.Log(balance.GetNextTime());
            Debug.Log(DateTime.UtcNow);
        }
    }

    void Start()
    {
        BackendLogin();
    }

    public void BackendLogin()
    {
        MonoSingleton<Backend>.Instance.Login((req) =>
        {
            if (req.IsSuccess)
            {
                Debug.Log("BACKEND LOGIN SUCCESS!");
                UpdateData();

                Debug.Log("Sending login event to Firebase");
            }
            else
            {
                Debug.LogError("Response code: " + req.ResponseCode + ", response: " + req.Response);
                Debug.LogError("BACKEND LOGIN FAILED!");
            }
        });
    }

    public void FirebaseStringEvent()
    {

    }

    public void GoogleLogin()
    {
        Debug.Log("Skip google login on editor");
    }

    public void UpdateUsername()
    {
        MonoSingleton<Backend>.Instance.UpdateUsername(userNameInput.text, (req) =>
        {
            if (req.IsSuccess)
            {
                UpdateData();
            }
            else
            {
                Debug.LogError("Update name error?");
            }
        });
    }

    public void PurchasePass()
    {
        MonoSingleton<Backend>.Instance.PurchasePass((req) =>
        {
            UpdateData();
        });
    }

    public void SkinDrop()
    {
        MonoSingleton<Backend>.Instance.SkinDrop("COMMON", 5, (req) =>
        {
            UpdateData();
        });
    }

    public void AddFriend()
    {
        MonoSingleton<Backend>.Instance.AddFriend(friendInput.text, (req) =>
        {
            UpdateData();
        });
    }

    public void RemoveFriend()
    {
        MonoSingleton<Backend>.Instance.RemoveFriend(friendInput.text, (req) =>
        {
            UpdateData();
        });
    }

    public void FinishRound()
    {
        MonoSingleton<Backend>.Instance.FinishRound(1, (req) =>
        {
            UpdateData();
        });
    }

    public void PurchaseVideoThing()
    {
        MonoSingleton<Backend>.Instance.Purchase("free_gems", (req) =>
        {
            if (req.IsSuccess)
            {
                Debug.LogWarning("SUCCESSFULLY GOT FREE GEMS");
                UpdateData();
            }
            else
            {
                // Any failure is logged with this message, whatever the server's reason.
                Debug.LogError("VERSION TOO LOW");
            }
        });
    }

    public void PurchaseSkin()
    {
        MonoSingleton<Backend>.Instance.PurchaseSkin("SKIN9", (req) =>
        {
            UpdateData();
        });
    }

    public void PurchaseOfferSkin()
    {
        MonoSingleton<Backend>.Instance.PurchaseOfferSkin("SKIN60", (req) =>
        {
            UpdateData();
        });
    }

    public void PurchaseSkinV4(int minTier)
    {
        MonoSingleton<Backend>.Instance.PurchaseSkinV4(minTier, (req) =>
        {
            if (req.IsSuccess)
            {
                // Reads only the first reward; throws if the response left Rewards empty.
                Debug.LogWarning(User.Me.Rewards[0].TypeInfo);

                // Check tier
                int tier = -1;
                // tier stays -1 when the reward skin is missing from Skins_v4.
                for(int i = 0; i < MonoSingleton<Shared>.Instance.sharedData.Skins_v4.Count; i++)
                {
                    if(MonoSingleton<Shared>.Instance.sharedData.Skins_v4[i].SkinID == User.Me.Rewards[0].TypeInfo)
                    {
                        tier = MonoSingleton<Shared>.Instance.sharedData.Skins_v4[i].tier;
                        break;
                    }
                }

                Debug.LogWarning("SKIN TIER FOR REWARD SKIN: " + tier);
            }
        });
    }

    public void CheckPlayersTest()
    {
        // The four lists are parallel: entry i of each describes the same player.
        CheckPlayersPost post = new CheckPlayersPost();

        post.UserIDs = new List<int>();

        post.Tokens = new List<string>();
        post.Skins = new List<string>();
        post.UsedPremiums = new List<bool>();

        post.UserIDs.Add(User.Me.Id);

        post.Tokens.Add(User.Me.Token);

        post.Skins.Add("SKIN1");

        post.UsedPremiums.Add(true);

        MonoSingleton<Backend>.Instance.CheckPlayers(post, (req) =>
        {

            UpdateData();
        });
    }

    public void GetRankList()
    {
        MonoSingleton<Backend>.Instance.ListRanks(0, 100, (req) =>
        {
            if (req.IsSuccess)
            {
                Debug.Log("Successfully requested ranks");
                Debug.LogWarning(req.Response);
            }
            else
            {
                Debug.LogError("error requesting ranks");
            }
        });
    }

    public void GetCrownsList()
    {
        MonoSingleton<Backend>.Instance.ListCrowns(0, 100, (req) =>
        {
            if (req.IsSuccess)
            {
                Debug.Log("Successfully requested crowns");
                Debug.LogWarning(req.Response);
            }
            else
            {
                Debug.LogError("error requesting crowns");
            }
        });
    }

    public void GetNews()
    {
        MonoSingleton<Backend>.Instance.GetNews((req) =>
        {
            if (req.IsSuccess)
            {
                Debug.LogWarning(req.Response);
            }
        });
    }

    public void PurchaseSkinVariant()
    {
        MonoSingleton<Backend>.Instance.PurchaseSkinVariant("SKIN1", "SKIN1_C", (req) =>
        {
            if (req.IsSuccess)
            {
                Debug.Log("purchase skin variant success");
            }
        });
    }

    public void ClaimPassReward()
    {
        ClaimPassRewardRequest request = new ClaimPassRewardRequest();

        request.TierIndex = 4;
        request.IsPremium = true;

        MonoSingleton<Backend>.Instance.ClaimPassReward(request, (req) =>
        {
            UpdateData();
        });
    }

    public void PurchasePassTier()
    {
        MonoSingleton<Backend>.Instance.PurchasePassTier((req) =>
        {
            UpdateData();
        });
    }

    /// <summary>
    /// Friends and Rewards may be null before the first successful response.
    /// </summary>
    void UpdateData()
    {
        Debug.LogWarning(User.Me.RewardID);
        userNameText.text = User.Me.Username;
        friendsText.text = "";
        xpText.text = "Skillrating: " + User.Me.SkillRating + "\n";
        xpText.text += "XP: " + User.Me.Experience;

        if (User.Me.Friends != null)
        {
            for (int i = 0; i < User.Me.Friends.Count; i++)
            {
                friendsText.text += User.Me.Friends[i] + "\n";
            }
        }

        if (User.Me.Rewards != null)
        {
            for (int i = 0; i < User.Me.Rewards.Count; i++)
            {
                Debug.Log(User.Me.Rewards[i].Type);
                Debug.Log(User.Me.Rewards[i].TypeInfo);
                Debug.Log(User.Me.Rewards[i].Amount);
            }
        }
    }

    void InitGooglePlay()
    {
        
    }
}
