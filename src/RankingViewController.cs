/*
 * Shows a leaderboard by trophies or by crowns, either global or filtered to the player's country.
 * Each board request clears the list when its response arrives. It then adds one row per returned
 * score, in response order. The filter toggle keeps the current board type and reloads it.
 */
using System.Collections.Generic;
using I2.Loc;
using BrivoBex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RankingViewController : MonoBehaviour {
    public GameObject itemPrefab;
    public Transform itemRoot;

    public Sprite trophySprite;
    public Sprite crownSprite;

    public Sprite selectedButton;
    public Sprite unselectedButton;

    public MyNineSliceImage trophyImg;
    public MyNineSliceImage crownImg;

    public MyNineSliceImage filterImg;
    public TextMeshProUGUI filterText;
    
    public enum LeaderboardType {
        TROPHIES,
        CROWNS
    }

    public enum LeaderboardFilter
    {
        GLOBAL,
        LOCAL
    }
    
    LeaderboardFilter filter = LeaderboardFilter.GLOBAL;
    LeaderboardType boardType = LeaderboardType.TROPHIES;
    
    /// <summary>
    /// Each enable reloads the trophy board. The filter field keeps its value, so the label is
    /// refreshed to match it.
    /// </summary>
    void OnEnable() {
        GetTrophyRanks();
        filterText.text = filter == LeaderboardFilter.GLOBAL ? LocalizationManager.GetTranslation("GLOBAL") : LocalizationManager.GetTranslation("LOCAL");
    }

    public void GetTrophyRanks() {
        boardType = LeaderboardType.TROPHIES;
        trophyImg.sprite = selectedButton;
        crownImg.sprite = unselectedButton;

        Backend.Instance.ListRanks(0, 100, request => {
            // The list is cleared before the success check, so a failed request leaves it empty
            // rather than showing the previous board.
            GameManager.ClearChildren(itemRoot);

            if (!request.IsSuccess) {
                Debug.LogError("List ranks failed: " + request.ErrorMessage);
                return;
            }

            var response = request.Response.ParseJson<RankResult>();

            for (int i = 0; i < response.scores.Count; i++) {
                var item = response.scores[i];
                var ih = Instantiate(itemPrefab, itemRoot).GetComponent<RankItemHelper>();
                string displayName = GeneralUtils.StripNonASCII(item.User.Username);
                // Position comes from the response order as i+1, and the trophy board shows
                // SkillRating as the rank value.
                ih.SetData(i + 1, displayName, item.User.SkillRating, item.User.Country, trophySprite);
            }
        }, GetFilterString());
    }
    /// <summary>
    /// JSON shape of both rank responses: a scores list whose items each wrap a User.
    /// </summary>
    public class RankResult {
        public List<RankLeaderboardItem> scores;
    }
    public class RankLeaderboardItem {
        public User User;
    }

    public void GetCrownRanks() {
        boardType = LeaderboardType.CROWNS;
        trophyImg.sprite = unselectedButton;
        crownImg.sprite = selectedButton;
        Backend.Instance.ListCrowns(0, 100, request => {
            GameManager.ClearChildren(itemRoot);

            if (request.IsSuccess) {
                var response = request.Response.ParseJson<RankResult>();
                for (int i = 0; i < response.scores.Count; i++) {
                    var item = response.scores[i];
                    var ih = Instantiate(itemPrefab, itemRoot).GetComponent<RankItemHelper>();
                    string displayName = GeneralUtils.StripNonASCII(item.User.Username);
                    // Same row layout as the trophy board, with Crowns as the value and the crown
                    // sprite.
                    ih.SetData(i + 1, displayName, item.User.Crowns, item.User.Country, crownSprite);
                }
            }
            else {
                Debug.LogError("List crowns failed: " + request.ErrorMessage);
            }
        }, GetFilterString());
    }

    /// <summary>
    /// Flips between GLOBAL and LOCAL, updates the label and reloads whichever board type is
    /// selected.
    /// </summary>
    public void ChangeFilter() {
      
        filter = filter == LeaderboardFilter.GLOBAL ? LeaderboardFilter.LOCAL : LeaderboardFilter.GLOBAL;
        
        filterText.text = filter == LeaderboardFilter.GLOBAL ? LocalizationManager.GetTranslation("GLOBAL") : LocalizationManager.GetTranslation("LOCAL");
        
        if (boardType == LeaderboardType.TROPHIES) {
            GetTrophyRanks();
        } else {
            GetCrownRanks();
        }
    }

    /// <summary>
    /// An empty string is sent for the global board; the local board sends the current user's
    /// country.
    /// </summary>
    string GetFilterString() {
        if (filter == LeaderboardFilter.GLOBAL) {
            return "";
        }

        return User.Me.Country;
    }
}
