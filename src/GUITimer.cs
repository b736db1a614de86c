/*
 * Keeps a countdown to a target time, refreshed about once a second by a coroutine started on
 * enable. StartCountdown sets the target, wrapping text and label, then updates at once.
 * StopCountdown detaches the label, so later ticks only refresh Countdown.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;

public class GUITimer : MonoBehaviour {
	private const string TIME_FORMAT_D = "{0:00}d {1:00}h {2:00}m {3:00}s";
	private const string TIME_FORMAT_H = "{0:00}h {1:00}m {2:00}s";
	private const string TIME_FORMAT_M = "{0:00}m {1:00}s";

	public TMP_Text CountdownTextTarget { get; private set; }
	public TimeSpan Countdown { get; private set; }

	private DateTime countdownTimeTarget;
	private string countdownMergeText;
	/// <summary>
	/// Reused on every tick, so a new wait object is not allocated each second.
	/// </summary>
	private WaitForSeconds waitOneSec = new WaitForSeconds(1);

	private void OnEnable() {
		StartCoroutine(Timer());
	}

	private IEnumerator Timer() {
		while (true) {
			ProcessCountdown();
			yield return waitOneSec;
		}
	}

	private void ProcessCountdown() {
		// Subtracts UtcNow, so the target must be UTC. A passed target clamps to zero, which shows
		// 00m 00s.
		TimeSpan ts = countdownTimeTarget - DateTime.UtcNow;
		if (ts <= TimeSpan.Zero)
			ts = TimeSpan.Zero;

		Countdown = ts;

		if (CountdownTextTarget != null) {
			// The largest nonzero unit picks the format: 1d 2h 3m 4s gives 01d 02h 03m 04s, and 90
			// seconds gives 01m 30s. The result fills {0} of countdownMergeText.
			if (ts.Days > 0)
				CountdownTextTarget.text = string.Format(
					countdownMergeText,
					string.Format(TIME_FORMAT_D, ts.Days, ts.Hours, ts.Minutes, ts.Seconds)
				);
			else if (ts.Hours > 0)
				CountdownTextTarget.text = string.Format(
						countdownMergeText,
						string.Format(TIME_FORMAT_H, ts.Hours, ts.Minutes, ts.Seconds)
					);
			else
				CountdownTextTarget.text = string.Format(
					countdownMergeText,
					string.Format(TIME_FORMAT_M, ts.Minutes, ts.Seconds)
				);
		}
	}

	public void StartCountdown(string countdownMergeText, DateTime targetDateTime, TMP_Text targetTextComponent) {
		this.countdownMergeText = countdownMergeText;
		countdownTimeTarget = targetDateTime;
		CountdownTextTarget = targetTextComponent;
		ProcessCountdown();
	}

	public void StopCountdown() {
		CountdownTextTarget = null;
	}

	/// <summary>
	/// Reads the value stored by the last tick, not the current time.
	/// </summary>
	public string GetCountdownText() {
		var ts = Countdown;
		if (ts.Days > 0)
			return string.Format(TIME_FORMAT_D, ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
		else if (ts.Hours > 0)
			return string.Format(
					TIME_FORMAT_H,
					ts.Hours,
					ts.Minutes,
					ts.Seconds
				);
		return string.Format(TIME_FORMAT_M, ts.Minutes, ts.Seconds);
	}
}
