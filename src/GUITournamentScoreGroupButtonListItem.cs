/*
 * Renders one button per tournament score group. Each bind writes a "Group N" label and switches
 * the text colour and font size between the normal and selected styles. It also hides the
 * separator when the group is the last one. Clicking is routed through Select, which raises
 * onSelect with the bound group id.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class SelectTournamentScoreGroupEvent : UnityEvent<int> { }

public class GUITournamentScoreGroupButtonListItem : GUIGroupListItemController<GUITournamentScoreGroupButtonListItem.TournamentScoreGroupButtonItem> {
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
	private SelectTournamentScoreGroupEvent onSelect;

	/// <summary>
	/// Per-button data: groupId feeds the label and the select event, isSelected picks the style,
	/// and isLastGroup hides the separator.
	/// </summary>
	public struct TournamentScoreGroupButtonItem {
		public int groupId;
		public bool isSelected;
		public bool isLastGroup;
	}

	protected override void OnInitializeItem(TournamentScoreGroupButtonItem item) {
		BindData(item);
	}

	protected override void OnRefreshItem(TournamentScoreGroupButtonItem item) {
		BindData(item);
	}

	public void BindData(TournamentScoreGroupButtonItem item) {
		if (buttonText != null) {
			buttonText.text = string.Format("Group {0}", item.groupId);
			if (item.isSelected) {
				buttonText.color = selectedColor;
				buttonText.fontSize = selectedSize;
			} else {
				buttonText.color = normalColor;
				buttonText.fontSize = normalSize;
			}
		}
		if (separator != null) {
			// Separators appear only between buttons, so the last group in the row shows none.
			separator.SetActive(!item.isLastGroup);
		}
	}

	public void Select() {
		// Listeners receive the bound groupId, e.g. 3 for the button labelled Group 3.
		onSelect.Invoke(ListItem.groupId);
	}
}
