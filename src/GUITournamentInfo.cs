/*
 * Fills a tournament summary panel from a Tournament: name, local date, signup count and status,
 * images, descriptions, theme colors, premium markers, currency prize totals and a skin prize
 * icon. A once-per-second coroutine keeps a countdown and two indicator objects current.
 * Initialize only stores the tournament, while BindData stores it and writes the fields that
 * change only on rebind. The coroutine started in OnEnable reads the stored tournament on every
 * tick. OnDisable clears that reference, so after re-enabling nothing updates until a tournament
 * is set again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;
using Nornevia.Backbone.Tournaments;
using System;
using System.Linq;

public class GUITournamentInfo : GUITournamentComponent
{
    /// <summary>
    /// Countdown formats showing the two largest units; Timer picks one by the largest nonzero
    /// unit.
    /// </summary>
    private const string TIME_FORMAT_D = "{0:00}D {1:00}H";
    private const string TIME_FORMAT_H = "{0:00}H {1:00}M";
    private const string TIME_FORMAT_M = "{0:00}M {1:00}S";

    [SerializeField]
    private GUIUrlImage tournamentIcon;
    [SerializeField]
    private GUIUrlImage tournamentImage;
    [SerializeField]
    private TMP_Text tournamentName;
    [SerializeField]
    private Text tournamentDate;
    [SerializeField]
    private TMP_Text tournamentTimer;
    [SerializeField]
    private Text tournamentSignupCount;
    [SerializeField]
    private TMP_Text tournamentSignupStatus;
    [SerializeField]
    private GameObject tournamentSignupStatusContainer;
    [SerializeField]
    private GameObject tournamentDescriptonContainer;
    [SerializeField]
    private Text tournamentDescripton;
    [SerializeField]
    private Text tournamentAdditionalDescripton;
    [SerializeField]
    private Graphic[] coloredElements;
    [SerializeField]
    private UIGradient borderGradient;
    [SerializeField]
    private GameObject startsInContainer;
    [SerializeField]
    private GameObject lastChanceContainer;
    [SerializeField]
    private GameObject[] premiumIndicators;
    [SerializeField]
    private GameObject currenciesContainer;
    [SerializeField]
    private GameObject coinContainer;
    [SerializeField]
    private GameObject gemContainer;
    [SerializeField]
    private TMP_Text coinText;
    [SerializeField]
    private TMP_Text gemText;
    [SerializeField]
    private GameObject skinContainer;
    [SerializeField]
    private Image skinImage;
    [SerializeField]
    private string coinId;
    [SerializeField]
    private string gemId;
    /// <summary>
    /// Item Id that counts as a skin prize in BindData, in addition to any ExternalId the
    /// SkinManager accepts.
    /// </summary>
    [SerializeField]
    private long testSkinId;

    /// <summary>
    /// A single cached wait object reused by every Timer iteration.
    /// </summary>
    private WaitForSeconds waitOneSec = new WaitForSeconds(1f);
    private string loadedIconUrl;
    private string loadedImageUrl;

    /// <summary>
    /// Colors recorded in Awake, one per entry of coloredElements with the same index, and restored
    /// when a tournament has no theme color.
    /// </summary>
    private Color[] defaultElemetColor;

    private Tournament tournament;

    private void Awake()
    {
        // Records each element's starting color so BindData can restore it when ThemeColor is
        // empty.
        defaultElemetColor = new Color[coloredElements.Length];

        for (int i = 0; i < coloredElements.Length; i++)
        {
            defaultElemetColor[i] = coloredElements[i].color;
        }
    }

    private void OnEnable()
    {
        // Started on each enable; the loop inside never exits by itself.
        StartCoroutine(Timer());

        // Covers a tournament stored while the component was inactive, because BindData loads
        // images only while the component is active and enabled.
        if (tournament != null)
		{
            if (tournamentIcon != null)
            {
                tournamentIcon.LoadImage(tournament.IconUrl);
            }
            if (tournamentImage != null)
            {
                tournamentImage.LoadImage(tournament.ImageUrl);
            }   
		}
    }

	void OnDisable()
	{
		// Dropping the reference stops Timer's updates and makes the next enable skip image
		// loading until a tournament is set again.
		tournament = null;
	}
	
	private IEnumerator Timer()
	{
		while (true)
		{
			if (tournament != null && tournamentTimer != null)
			{
				// The countdown targets 15 seconds after the scheduled time; for example, a Time
				// of 12:00:00 at 11:59:50 leaves 25 seconds, shown as 00M 25S.
				var time = tournament.Time.AddSeconds(15) - DateTime.UtcNow;
				// Once the target has passed, the status is shown instead: Finished, Canceled, or
				// In progress for any other status.
				if (time <= TimeSpan.Zero)
				{
					switch(tournament.Status)
					{
					case TournamentStatus.Finished:
						tournamentTimer.text = "Finished";
						break;

					case TournamentStatus.Canceled:
						tournamentTimer.text = "Canceled";
						break;

					default:
						tournamentTimer.text = "In progress";
						break;
					}
				}
				else
				{
					// The largest nonzero unit decides the format: 1 day 5 hours shows 01D 05H,
					// and 0 days 2 hours 7 minutes shows 02H 07M.
					if(time.Days > 0)
					{
						tournamentTimer.text = string.Format(TIME_FORMAT_D, time.Days, time.Hours);
					}
					else if(time.Hours > 0)
					{
						tournamentTimer.text = string.Format(TIME_FORMAT_H, time.Hours, time.Minutes);
					}
					else
					{
						tournamentTimer.text = string.Format(TIME_FORMAT_M, time.Minutes, time.Seconds);
					}
				}
			}

            // Timers for starts in and last chance indicators.
			if (tournament != null)
			{
				if (startsInContainer != null)
				{
					// Starts-in shows for NotStarted, MyTurn or Scheduled, whatever time remains.
					startsInContainer.SetActive(tournament.Status == TournamentStatus.NotStarted || tournament.Status == TournamentStatus.MyTurn || tournament.Status == TournamentStatus.Scheduled);
				}

				if (lastChanceContainer != null)
				{
					// Last chance needs all of these: no invite or a status other than SignedUp,
					// status NotStarted, a start within the next 15 minutes or already past, and
					// free places left.
					lastChanceContainer.SetActive(
						(tournament.Invite == null || tournament.Invite.Status != TournamentUserStatus.SignedUp)
						&& tournament.Status == TournamentStatus.NotStarted 
						&& tournament.Time <= DateTime.UtcNow.AddMinutes(15f) 
						&& tournament.MaxInvites > tournament.CurrentInvites
						);
				}
			}

			yield return waitOneSec;
		}
	}
	
	private void BindData()
	{
		if (tournament != null)
        {
            if (tournamentName != null)
            {
                tournamentName.text = tournament.TournamentName;
            }

            if (tournamentDate != null)
            {
                // Shows the local day and abbreviated month in bold, followed by the culture's
                // short time pattern.
                string dateDay = tournament.Time.ToLocalTime().ToString("dd. MMM");
                string dateTime = tournament.Time.ToLocalTime().ToString("t");
                tournamentDate.text = string.Format("<b>{0}</b> {1}", dateDay, dateTime);
            }

            if (tournamentSignupCount != null)
            {
			    tournamentSignupCount.text = string.Format("{0}/{1}", tournament.CurrentInvites, tournament.MaxInvites);
            }

            if (tournamentSignupStatus != null)
            {
			    tournamentSignupStatus.text = GetSignupStatus();
            }
            if (tournamentSignupStatusContainer != null)
            {
                // The container is shown only when GetSignupStatus returns a non-empty string.
                tournamentSignupStatusContainer.SetActive(!String.IsNullOrEmpty(GetSignupStatus()));
            }

			// Image loads are skipped while inactive; OnEnable loads them later if the tournament
			// is still set.
			if (isActiveAndEnabled)
            {
			    if (tournamentIcon != null)
			    {
			        tournamentIcon.LoadImage(tournament.IconUrl);
			    }
			    if (tournamentImage != null)
			    {
			        tournamentImage.LoadImage(tournament.ImageUrl);
			    }   
            }

            // Descriptions are written only once the tournament reports all its data loaded; until
            // then the container stays hidden.
            if (tournament.HasAllDataLoaded)
            {
                if (tournamentDescripton != null)
                {
                    tournamentDescripton.text = tournament.Description;
                }
                if (tournamentAdditionalDescripton != null)
                {
                    tournamentAdditionalDescripton.text = tournament.AdditionalDescription;
                }
                if (tournamentDescriptonContainer != null)
                {
                    tournamentDescriptonContainer.SetActive(!String.IsNullOrEmpty(tournament.Description) || !String.IsNullOrEmpty(tournament.AdditionalDescription));
                }
            }
            else
            {
                if (tournamentDescriptonContainer != null)
                {
                    tournamentDescriptonContainer.SetActive(false);
                }
            }

            // A non-empty ThemeColor overrides every colored element; otherwise each element gets
            // back its color recorded in Awake.
            if (coloredElements != null)
            {
                for (int i = 0; i < coloredElements.Length; i++)
                {
                    if (!String.IsNullOrEmpty(tournament.ThemeColor))
                    {
                        coloredElements[i].color = tournament.GetThemeColor();
                    }
                    else
                    {
                        coloredElements[i].color = defaultElemetColor[i];
                    }
                }
            }

            if (borderGradient != null)
            {
                if (!String.IsNullOrEmpty(tournament.ThemeColor))
                {
                    borderGradient.m_color2 = tournament.GetThemeColor();
                }
                else
                {
                    // With no theme, the gradient's second color copies the first.
                    borderGradient.m_color2 = borderGradient.m_color1;
                }
            }

            if (premiumIndicators != null)
            {
                bool isPremium = tournament.IsPremium();
                for (int i = 0; i < premiumIndicators.Length; i++)
                {
                    premiumIndicators[i].SetActive(isPremium);
                }
            }

            // For each prize with a coin item, the first coin item's amount is multiplied by the
            // number of places covered and the party size; for example, 50 for places 2 to 4 with
            // party size 2 gives 50*3*2 = 300.
            decimal coins = tournament.Prizes.Where(prize => prize.Items.Any(item => item.ExternalId == coinId))
                .Sum(prize => prize.Items.First(item => item.ExternalId == coinId).Amount * (prize.ToPlace - prize.FromPlace + 1) * tournament.PartySize);

            // Gems are summed the same way, using gemId.
            decimal gems = tournament.Prizes.Where(prize => prize.Items.Any(item => item.ExternalId == gemId))
                .Sum(prize => prize.Items.First(item => item.ExternalId == gemId).Amount * (prize.ToPlace - prize.FromPlace + 1) * tournament.PartySize);

            if (coinText != null)
            {
                // The "0" format rounds the total to a whole number.
                coinText.text = coins.ToString("0");
            }
            if (coinContainer != null)
            {
                coinContainer.SetActive(coins > 0);
            }
            if (gemText != null)
            {
                gemText.text = gems.ToString("0");
            }
            if (gemContainer != null)
            {
                gemContainer.SetActive(gems > 0);
            }
            // The outer container shows when either currency container ended up active; it is left
            // unchanged if any of the three is unassigned.
            if (currenciesContainer != null && coinContainer != null && gemContainer != null)
            {
                currenciesContainer.SetActive(coinContainer.activeSelf || gemContainer.activeSelf);
            }

            // A skin prize is any item whose Id equals testSkinId or whose ExternalId the
            // SkinManager accepts; the first such item across all prizes supplies the icon.
            if (tournament.Prizes.Any(prize => prize.Items.Any(item => item.Id == testSkinId || MonoSingleton<SkinManager>.Instance.IsValidSkinID(item.ExternalId))))
            {
                var skinItem = tournament.Prizes.SelectMany(prize => prize.Items).FirstOrDefault(item => item.Id == testSkinId || MonoSingleton<SkinManager>.Instance.IsValidSkinID(item.ExternalId));

                // The sprite path is SkinIcons/ plus the lowercased skinID and _icon; a null
                // ExternalId is passed as an empty string.
                string skinSpriteName = MonoSingleton<SkinManager>.Instance.GetSkin(skinItem.ExternalId ?? "").skinID.ToLower() + "_icon";
                var sprite = MonoSingleton<UIArtManager>.Instance.GetSprite("SkinIcons/" + skinSpriteName);

                if (skinImage != null)
                {
                    skinImage.overrideSprite = sprite;
                }
                if (skinContainer != null)
                {
                    skinContainer.SetActive(true);
                }
            }
            else if (skinContainer != null)
            {
                skinContainer.SetActive(false);
            }
        }
	}

	/// <summary>
	/// Maps the invite status to display text; no invite, NotInvited, NotSignedUp and unlisted
	/// statuses all give an empty string, which hides the status container.
	/// </summary>
	private string GetSignupStatus()
	{
		if(tournament.Invite != null)
		{
			switch(tournament.Invite.Status)
			{
				case TournamentUserStatus.NotInvited:
					return "";

				case TournamentUserStatus.NotSignedUp:
					return "";

				case TournamentUserStatus.SignedUp:
					return string.Format("<color=#6CC240>{0}</color>", "Signed up");

				case TournamentUserStatus.SignedOut:
					return string.Format("<color=#FF0300>{0}</color>", "Signed out");
				
				case TournamentUserStatus.PartyNotFull:
					return string.Format("<color=#FF0300>{0}</color>", "Party not full");

				// Both in-flight states share one label, as do both failure states below.
				case TournamentUserStatus.Entering:
				case TournamentUserStatus.SigningOut:
					return "Processing...";

				case TournamentUserStatus.EnteringFailed:
				case TournamentUserStatus.SigningOutFailed:
					return "<color=#FF0300>Failed</color>";

				default:
					return "";
			}
		}

		return "";
	}

	/// <summary>
	/// Stores the tournament without writing any UI; Timer and OnEnable read it, but text fields
	/// stay unset until BindData runs.
	/// </summary>
	public override void Initialize(Tournament tournament)
	{
        this.tournament = tournament;
	}

	public override void BindData(Tournament tournament)
	{
        this.tournament = tournament;

		BindData();
	}
}
