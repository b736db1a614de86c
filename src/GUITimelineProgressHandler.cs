/*
 * Switches a timeline display between three progress states, each setting font sizes, timeline
 * group opacity and which GameObjects are active. Each state method first enables its own object
 * list and records those objects in a shared set. DeactivateRest then turns off every listed
 * object that is not in that set. Because of that set, an object that appears in several lists
 * stays active whenever a state that lists it is entered.
 */
using UnityEngine;
using TMPro;
using System.Collections.Generic;

public class GUITimelineProgressHandler : GUIProgressHandlerComponent
{
	[SerializeField] private TMP_Text title;
	[SerializeField] private TMP_Text status;
	[SerializeField] private int normalFontSize;
	[SerializeField] private int postProgressFontSize;

	[SerializeField] private CanvasGroup[] timelineCanvasGroups;
	[SerializeField, Range(0, 1)] private float postProgressAlpha;

	[SerializeField] private GameObject[] activateOnPreProgress;
	[SerializeField] private GameObject[] activateOnInProgress;
	[SerializeField] private GameObject[] activateOnPostProgress;

	/// <summary>
	/// Holds only the objects enabled by the latest state call. It is cleared at the start of each
	/// state so that objects from the previous state get deactivated.
	/// </summary>
	private HashSet<GameObject> activated = new HashSet<GameObject>();
	
	/// <summary>
	/// Scans all three lists, and any object that the current state enabled is skipped even if
	/// another list also names it, so it stays on.
	/// </summary>
	private void DeactivateRest()
	{
		for (int i = 0; i < activateOnPreProgress.Length; i++)
		{
			if (activateOnPreProgress[i] != null && !activated.Contains(activateOnPreProgress[i]))
				activateOnPreProgress[i].SetActive(false);
		}

		for (int i = 0; i < activateOnInProgress.Length; i++)
		{
			if (activateOnInProgress[i] != null && !activated.Contains(activateOnInProgress[i]))
				activateOnInProgress[i].SetActive(false);
		}

		for (int i = 0; i < activateOnPostProgress.Length; i++)
		{
			if (activateOnPostProgress[i] != null && !activated.Contains(activateOnPostProgress[i]))
				activateOnPostProgress[i].SetActive(false);
		}
	}

	public override void OnPreProgress()
	{
		title.fontSize = normalFontSize;
		status.fontSize = normalFontSize;

		for (int i = 0; i < timelineCanvasGroups.Length; i++)
		{
			if (timelineCanvasGroups[i] != null)
				timelineCanvasGroups[i].alpha = 1;
		}

		activated.Clear();

		for (int i = 0; i < activateOnPreProgress.Length; i++)
		{
			if (activateOnPreProgress[i] != null)
			{
				activateOnPreProgress[i].SetActive(true);
				activated.Add(activateOnPreProgress[i]);
			}
		}

		DeactivateRest();
	}

	public override void OnInProgress()
	{
		title.fontSize = normalFontSize;
		status.fontSize = normalFontSize;

		for (int i = 0; i < timelineCanvasGroups.Length; i++)
		{
			if (timelineCanvasGroups[i] != null)
				timelineCanvasGroups[i].alpha = 1;
		}

		activated.Clear();

		for (int i = 0; i < activateOnInProgress.Length; i++)
		{
			if (activateOnInProgress[i] != null)
			{
				activateOnInProgress[i].SetActive(true);
				activated.Add(activateOnInProgress[i]);
			}
		}

		DeactivateRest();
	}

	public override void OnPostProgress()
	{
		title.fontSize = postProgressFontSize;
		status.fontSize = postProgressFontSize;

		for (int i = 0; i < timelineCanvasGroups.Length; i++)
		{
			// Post-progress dims the groups to the inspector alpha (0 to 1), while the other two
			// states restore full opacity.
			if (timelineCanvasGroups[i] != null)
				timelineCanvasGroups[i].alpha = postProgressAlpha;
		}

		activated.Clear();

		for (int i = 0; i < activateOnPostProgress.Length; i++)
		{
			if (activateOnPostProgress[i] != null)
			{
				activateOnPostProgress[i].SetActive(true);
				activated.Add(activateOnPostProgress[i]);
			}
		}

		DeactivateRest();
	}
}
