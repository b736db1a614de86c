/*
 * Shows one tournament row. Initialization and refresh store the tournament, pass it to the
 * embedded info panel (Initialize first, BindData on refresh) and then choose between the play and
 * open buttons. OpenTournament raises onTournamentOpen with the stored tournament, which OnDisable
 * clears.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;

public class GUITournamentListItem : GUIGroupListItemController<Tournament>
{
	private Tournament tournament;

	[SerializeField]
	private GUITournamentInfo tournamentInfo;
    [SerializeField]
    private GameObject openButtonContainer;
    [SerializeField]
    private GameObject playButtonContainer;
    [SerializeField]
    private TournamentActionEvent onTournamentOpen;

	void OnDisable()
	{
		tournament = null;
	}

	private void BindData()
	{
		if (tournament != null)
		{
			// Play replaces open only when both containers are assigned, the start time has
			// passed, the player is signed up, and the tournament is neither finished nor
			// canceled.
			if (playButtonContainer != null 
                && openButtonContainer != null 
                && tournament.Time <= DateTime.UtcNow
                && tournament.Invite != null 
                && tournament.Invite.Status == TournamentUserStatus.SignedUp
                && tournament.Status != TournamentStatus.Finished
                && tournament.Status != TournamentStatus.Canceled)
			{
				playButtonContainer.SetActive(true);
				openButtonContainer.SetActive(false);
			}
			else
			{
				playButtonContainer.SetActive(false);
				openButtonContainer.SetActive(true);
			}
		}
	}

	protected override void OnInitializeItem(Tournament item)
    {
        tournament = item;

        if (tournamentInfo != null)
        {
            tournamentInfo.Initialize(item);
        }

        BindData();
    }

    protected override void OnRefreshItem(Tournament item)
    {
        tournament = item;

        if (tournamentInfo != null)
        {
            tournamentInfo.BindData(item);
        }

        BindData();
    }

    public void OpenTournament()
	{
        // Does nothing before an item is set or after OnDisable has cleared the tournament.
        if (tournament != null)
        {
            onTournamentOpen.Invoke(tournament);
        }
	}
}
