/*
 * Fills one standings row from a TournamentScore. Place, the party member list and the finish
 * indicator are filled on every bind. Points, match and game win and lose counts, two summed
 * stats, lose weight and rounds appear only for checked-in entries; other entries show a dash in
 * each of these fields. The party members are handed to a nested GUITournamentScorePartyList,
 * which builds its own rows. Initialize and refresh both run the same BindData, so a reused row
 * gets every assigned text rewritten.
 */
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;

public class GUITournamentScoreListItem : GUIGroupListItemController<GUITournamentScoreListItem.TournamentScoreListItem>
{
	[SerializeField]
	private TMP_Text place;
	[SerializeField]
	private GUITournamentScorePartyList partyList;
	[SerializeField]
	private TMP_Text points;
	[SerializeField]
	private TMP_Text matchWins;
	[SerializeField]
	private TMP_Text matchLoses;
	[SerializeField]
	private TMP_Text gameWins;
	[SerializeField]
	private TMP_Text gameLoses;
	[SerializeField]
	private TMP_Text stat1Sum;
	[SerializeField]
	private TMP_Text stat2Sum;
	[SerializeField]
	private TMP_Text loseWeight;
	[SerializeField]
	private TMP_Text rounds;
	[SerializeField]
	private GameObject finishIndicator;

	/// <summary>
	/// isFinished drives only the finish indicator; score supplies every other displayed value.
	/// </summary>
	public struct TournamentScoreListItem {
		public bool isFinished;
		public TournamentScore score;
	}

	protected override void OnInitializeItem(TournamentScoreListItem item) {
		BindData(item);
	}

	protected override void OnRefreshItem(TournamentScoreListItem item) {
		BindData(item);
	}

	public void BindData(TournamentScoreListItem item) {
		if (finishIndicator != null) {
			finishIndicator.SetActive(item.isFinished);
		}
		if (place != null) {
			// Position is prefixed with a hash, e.g. position 2 shows as #2.
			place.text = string.Format("#{0}", item.score.Position);
		}
		if (partyList != null) {
			// Rebuilds the nested party list with this entry's users on each bind.
			partyList.InitializeList(item.score.Users);
		}
		if (item.score.IsCheckedIn) {
			if (points != null) {
				points.text = string.Format("{0}pts", item.score.TotalPoints);
			}
			if (matchWins != null) {
				matchWins.text = item.score.MatchWins.ToString();
			}
			if (matchLoses != null) {
				matchLoses.text = item.score.MatchLoses.ToString();
			}
			if (gameWins != null) {
				gameWins.text = item.score.GameWins.ToString();
			}
			if (gameLoses != null) {
				gameLoses.text = item.score.GameLoses.ToString();
			}
			if (stat1Sum != null) {
				// Summed stats use two fixed decimals, e.g. 12.5 shows as 12.50.
				stat1Sum.text = item.score.Stat1Summed.ToString("0.00");
			}
			if (stat2Sum != null) {
				stat2Sum.text = item.score.Stat2Summed.ToString("0.00");
			}
			if (loseWeight != null) {
				loseWeight.text = item.score.LoseWeight.ToString();
			}
			if (rounds != null) {
				rounds.text = item.score.TotalRounds.ToString();
			}
		} else {
			// Not checked in: every numeric column shows a dash instead of a count, including a
			// zero count.
			if (points != null) {
				points.text = "-";
			}
			if (matchWins != null) {
				matchWins.text = "-";
			}
			if (matchLoses != null) {
				matchLoses.text = "-";
			}
			if (gameWins != null) {
				gameWins.text = "-";
			}
			if (gameLoses != null) {
				gameLoses.text = "-";
			}
			if (stat1Sum != null) {
				stat1Sum.text = "-";
			}
			if (stat2Sum != null) {
				stat2Sum.text = "-";
			}
			if (loseWeight != null) {
				loseWeight.text = "-";
			}
			if (rounds != null) {
				rounds.text = "-";
			}
		}
	}
}
