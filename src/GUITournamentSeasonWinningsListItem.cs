/*
 * Shows one season prize as three legacy UI texts: a readable type title, the item id and the
 * amount. Initialize and refresh both run BindData. Any text that is not assigned is skipped, so a
 * row can show only some of the three values.
 */
using Nornevia.Backbone.Season;
using Nornevia.Backbone.Tournaments;
using UnityEngine;
using UnityEngine.UI;

public class GUITournamentSeasonWinningsListItem : GUIGroupListItemController<UserSeasonProfile.PrizeItem> {
	[SerializeField]
	private Text itemTitle;
	[SerializeField]
	private Text itemId;
	[SerializeField]
	private Text itemAmount;

	protected override void OnInitializeItem(UserSeasonProfile.PrizeItem item) {
		BindData(item);
	}

	protected override void OnRefreshItem(UserSeasonProfile.PrizeItem item) {
		BindData(item);
	}

	public void BindData(UserSeasonProfile.PrizeItem item) {
		if (itemTitle != null) {
			itemTitle.text = GetItemTitle(item);
		}
		if (itemId != null) {
			itemId.text = item.ItemId.ToString();
		}
		if (itemAmount != null) {
			itemAmount.text = item.Amount.ToString();
		}
	}

	/// <summary>
	/// Maps the four known TournamentItemType values to fixed labels; any other value falls through
	/// to "Unknown type".
	/// </summary>
	private string GetItemTitle(UserSeasonProfile.PrizeItem item) {
		switch (item.ItemType) {
			case TournamentItemType.Currency:
				return "Currency/Points";
			case TournamentItemType.Item:
				return "Item";
			case TournamentItemType.ExternalCurrency:
				return "External Currency/Points";
			case TournamentItemType.ExternalItem:
				return "External Item";          
		}

		return "Unknown type";
	}
}
