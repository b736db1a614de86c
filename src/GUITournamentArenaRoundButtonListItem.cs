/*
 * Draws one round tab in the arena. Both initialize and refresh call BindData, which writes the
 * round label, applies the selected or normal colour and font size, and hides the separator after
 * the last round. Select raises onSelect with the bound round id.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GUITournamentArenaRoundButtonListItem : GUIGroupListItemController<GUITournamentArenaRoundButtonListItem.TournamentArenaRoundButtonItem>
{
	public struct TournamentArenaRoundButtonItem
	{
		public int roundId;
		public bool isSelected;
		public bool isLastRound;
	}

	[SerializeField]
	private TMP_Text buttonText;

	[SerializeField]
	private Color normalColor;
	[SerializeField]
	private int normalSize;
	[SerializeField]
	private Color selectedColor;
	[SerializeField]
	private int selectedSize;

	[SerializeField]
	private GameObject separator;

	[SerializeField]
	private SelectTournamentArenaRoundEvent onSelect;

	#region GUIListItemController

	protected override void OnInitializeItem(TournamentArenaRoundButtonItem item)
	{
		BindData(item);
	}

	protected override void OnRefreshItem(TournamentArenaRoundButtonItem item)
	{
		BindData(item);
	}

	#endregion
	#region ButtonText

	public void BindData(TournamentArenaRoundButtonItem item)
	{
		if (buttonText != null) {
			buttonText.text = string.Format("Round {0}", item.roundId);
			// The selected flag comes from the arena's current round when the button list was
			// built, not from a click on this button.
			if (item.isSelected) {
				buttonText.color = selectedColor;
				buttonText.fontSize = selectedSize;
			} else {
				buttonText.color = normalColor;
				buttonText.fontSize = normalSize;
			}
		}
		if (separator != null) {
			// The separator is hidden only on the last round, so no trailing divider follows the
			// final tab.
			separator.SetActive(!item.isLastRound);
		}
	}

	public void Select()
	{
		onSelect.Invoke(ListItem.roundId);
	}

	#endregion
}

/// <summary>
/// Marked serializable so this int event can be wired up in the inspector.
/// </summary>
[Serializable]
public class SelectTournamentArenaRoundEvent : UnityEvent<int> { }
