/*
 * Abstract base for tournament screen widgets: subclasses must supply Initialize and BindData for
 * a Tournament, and may override the hub callbacks, which do nothing by default.
 */
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;

public abstract class GUITournamentComponent : MonoBehaviour
{
	public abstract void Initialize(Tournament tournament);
	public abstract void BindData(Tournament tournament);

    public virtual void OnHubInitialized(ITournamentHubController controller)
    {
    }
    public virtual void OnHubStatusChanged(TournamentHubStatus newStatus)
    {

    }
    public virtual void OnHubMatchStatusChanged(TournamentHubMatchStatus newStatus)
    {

    }
    public virtual void OnHubMatchUpdate()
    {

    }
}
