/*
 * Shows either the player's tournament prize or the play action bar, depending on tournament
 * status. For a tournament in process or ended, the play bar is hidden. If the player's invite is
 * finished, the prize whose place range contains the final place is found, and its coin and gem
 * totals and an optional skin icon are shown; otherwise the prize panel is hidden. For any other
 * status the prize panel is hidden and the play bar shown. BindData is empty, so all work happens
 * in Initialize.
 */
using Nornevia.Backbone.Tournaments;
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentPrize : GUITournamentComponent
{
    [SerializeField]
    GameObject playActionBarContainer;
    [SerializeField]
    GameObject prizeContainer;
    [SerializeField]
    GameObject currenciesContainer;
    [SerializeField]
    GameObject coinContainer;
    [SerializeField]
    GameObject gemContainer;
    [SerializeField]
    TMP_Text coinText;
    [SerializeField]
    TMP_Text gemText;
    [SerializeField]
    GameObject skinContainer;
    [SerializeField]
    Image skinImage;
    [SerializeField]
    string coinId;
    [SerializeField]
    string gemId;
    /// <summary>
    /// An item with this id is treated as a skin even when its external id is not a valid skin id.
    /// </summary>
    [SerializeField]
    long testSkinId = 0;

    public override void BindData(Tournament tournament)
    {
        
    }

    public override void Initialize(Tournament tournament)
    {
        if (tournament != null)
        {
            if (tournament.Status == TournamentStatus.InProcess || tournament.Status == TournamentStatus.Ended)
            {
                playActionBarContainer.SetActive(false);

                if (tournament.Invite != null && tournament.Invite.Status == TournamentUserStatus.Finished)
                {
                    // Takes the first prize whose inclusive FromPlace to ToPlace range covers the
                    // final place; a final place of 3 matches a prize for places 2 to 5. With no
                    // match, the prize panel is hidden.
                    var prize = tournament.Prizes.FirstOrDefault(prize => prize.FromPlace <= tournament.Invite.FinalPlace && prize.ToPlace >= tournament.Invite.FinalPlace);

                    prizeContainer.SetActive(prize != null);

                    if (prize != null)
                    {
                        // Adds up every item with the coin external id, so several coin items in
                        // one prize are combined; a total of zero hides the coin row.
                        decimal coinAmount = prize.Items.Sum(item => item.ExternalId == coinId ? item.Amount : 0);
                        decimal gemAmount = prize.Items.Sum(item => item.ExternalId == gemId ? item.Amount : 0);

                        if (coinText != null)
                        {
                            // The "0" format rounds to a whole number with no group separators.
                            coinText.text = coinAmount.ToString("0");
                        }

                        if (coinContainer != null)
                        {
                            coinContainer.SetActive(coinAmount > 0);
                        }

                        if (gemText != null)
                        {
                            gemText.text = gemAmount.ToString("0");
                        }

                        if (gemContainer != null)
                        {
                            gemContainer.SetActive(gemAmount > 0);
                        }

                        // The outer currency row is shown only if at least one of the coin and gem
                        // rows is active.
                        if (currenciesContainer != null && coinContainer != null && gemContainer != null)
                        {
                            currenciesContainer.SetActive(coinContainer.activeSelf || gemContainer.activeSelf);
                        }

                        // Uses the first item that is either the test skin id or a valid skin id.
                        // Its icon path is SkinIcons/ plus the lowercased skin id plus _icon.
                        if (prize.Items.Any(item => item.Id == testSkinId || MonoSingleton<SkinManager>.Instance.IsValidSkinID(item.ExternalId)))
                        {
                            var skinItem = prize.Items.FirstOrDefault(item => item.Id == testSkinId || MonoSingleton<SkinManager>.Instance.IsValidSkinID(item.ExternalId));

                            string iconName = MonoSingleton<SkinManager>.Instance.GetSkin(skinItem.ExternalId ?? "").skinID.ToLower() + "_icon";

                            var sprite = MonoSingleton<UIArtManager>.Instance.GetSprite("SkinIcons/" + iconName);

                            if (skinImage != null)
                            {
                                skinImage.overrideSprite = sprite;
                            }

                            if (skinContainer != null)
                            {
                                skinContainer.SetActive(true);
                            }
                        }
                        else
                        {
                            if (skinContainer != null)
                            {
                                skinContainer.SetActive(false);
                            }
                        }
                    }
                }
                else
                {
                    prizeContainer.SetActive(false);
                }
            }
            else 
            {
                prizeContainer.SetActive(false);
                playActionBarContainer.SetActive(true);
            }
        }
    }
}
