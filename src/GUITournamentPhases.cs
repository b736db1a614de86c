/*
 * Builds one phase key per entry of tournament.Phases, in that order, and hands the keys to the
 * phase list; each row then resolves its own data from those ids. Initialize does nothing, so rows
 * appear only after BindData.
 */
using Nornevia.Backbone.Tournaments;
using System.Collections.Generic;
using UnityEngine;

public class GUITournamentPhases : GUITournamentComponent
{
    [SerializeField]
    private GUITournamentPhaseList phaseList;

    List<GUITournamentPhaseListItem.TournamentPhaseItem> phases = new List<GUITournamentPhaseListItem.TournamentPhaseItem>();

    public override void BindData(Tournament tournament)
    {
        if (phaseList != null)
        {
            phases.Clear();
            for (int i = 0; i < tournament.Phases.Count; i++)
            {
                TournamentPhase phase = tournament.Phases[i];
                phases.Add(new GUITournamentPhaseListItem.TournamentPhaseItem
                {
                    tournamentId = tournament.Id,
                    phaseId = phase.Id,
                });
            }
            phaseList.InitializeList(phases);
        }
    }

    public override void Initialize(Tournament tournament)
    {

    }
}
