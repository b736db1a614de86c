/*
 * Shows one party member's nickname, coloured by state. A member who is not checked in gets one
 * colour and a checked-in member gets another. A checked-in member whose UserId matches the
 * client's signed-in user gets the highlight colour.
 */
using Nornevia.Backbone.Tournaments;
using TMPro;
using UnityEngine;

public class GUITournamentScorePartyListItem : GUIGroupListItemController<TournamentParty.User> {
	[SerializeField]
	private TMP_Text nickName;

	[SerializeField]
	private Color checkedInTextColor;
	[SerializeField]
	private Color notCheckedInTextColor;
	[SerializeField]
	private Color userHighlightTextColor;

	protected override void OnInitializeItem(TournamentParty.User item) {
		BindData(item);
	}

	protected override void OnRefreshItem(TournamentParty.User item) {
		BindData(item);
	}

	public void BindData(TournamentParty.User user) {
		if (nickName != null) {
			nickName.text = user.Nick;
			if (user.IsCheckedIn) {
				// The highlight applies only once checked in; the local user shows the
				// not-checked-in colour before that.
				if( user.UserId == BackboneManager.Client.User.UserId) {
					nickName.color = userHighlightTextColor;
				} else {
					nickName.color = checkedInTextColor;
				}
			} else {
				nickName.color = notCheckedInTextColor;
			}
		}
	}
}
