/*
 * Shows one round tab with the label "Round N". Its color and font size come from the selected
 * flag, and a separator sits after every tab but the last. Initialize and refresh both rebind, and
 * Select raises onSelect with this row's round id.
 */
using UnityEngine;
using UnityEngine.UI;
using Nornevia.Backbone.Tournaments;
using TMPro;

public class GUITournamentRoundRobinRoundButtonListItem : GUIGroupListItemController<GUITournamentRoundRobinRoundButtonListItem.TournamentRoundRobinRoundButtonItem>
{
    [SerializeField] private TMP_Text buttonText;
    [SerializeField] private Color normalColor;
    [SerializeField] private int normalSize;
    [SerializeField] private Color selectedColor;
    [SerializeField] private int selectedSize;
    [SerializeField] private GameObject separator;
    [SerializeField] private SelectTournamentRoundRobinRoundEvent onSelect;

    /// <summary>
    /// The caller works out both flags when it builds the list.
    /// </summary>
    public struct TournamentRoundRobinRoundButtonItem
    {
        public int roundId;
        public bool isSelected;
        public bool isLastRound;
    }

    protected override void OnInitializeItem(TournamentRoundRobinRoundButtonItem item)
    {
        BindData(item);
    }

    protected override void OnRefreshItem(TournamentRoundRobinRoundButtonItem item)
    {
        BindData(item);
    }

    public void BindData(TournamentRoundRobinRoundButtonItem item)
    {
        if(buttonText != null)
        {
            buttonText.text = string.Format("Round {0}", item.roundId);
            if (item.isSelected)
            {
                buttonText.color = selectedColor;
                buttonText.fontSize = selectedSize;
            }
            else
            {
                buttonText.color = normalColor;
                buttonText.fontSize = normalSize;
            }
        }

        if (separator != null)
        {
            // The separator is hidden on the last round, so none trails the final tab.
            separator.SetActive(!item.isLastRound);
        }
    }

    public void Select()
    {
        onSelect.Invoke(ListItem.roundId);
    }
}
