/*
 * Shows one prize tier as a place range and a gem count. Initialization and refresh both write the
 * two texts directly through BindData.
 */
using TMPro;
using UnityEngine;

public class GUITournamentPrizeListItem : GUIGroupListItemController<GUITournamentPrizeListItem.TournamentPrizeListItem>
{
    public struct TournamentPrizeListItem
    {
        public int fromPlace;
        public int toPlace;
        public int gemCount;
    }

    [SerializeField]
    private TMP_Text place;
    [SerializeField]
    private TMP_Text gems;

    protected override void OnInitializeItem(TournamentPrizeListItem item)
    {
        BindData(item);
    }

    protected override void OnRefreshItem(TournamentPrizeListItem item)
    {
        BindData(item);
    }

    void BindData(TournamentPrizeListItem item)
    {
        // Equal bounds give a single place, so 3 and 3 read "#3". Different bounds read like "#1 -
        // 3".
        place.text = item.fromPlace == item.toPlace ? string.Format("#{0}", item.fromPlace) : string.Format("#{0} - {1}", item.fromPlace, item.toPlace);
        gems.text = item.gemCount.ToString();
    }
}
