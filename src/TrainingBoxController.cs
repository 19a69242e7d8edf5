/*
 * Counts down each frame to finishedAt, shown as days, hours and minutes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Timers;

public class TrainingBoxController : MonoBehaviour {

	public Image unitImage;
	public Text timerText;
	public Text quantityText;
	public DateTime finishedAt;

	// Update is called once per frame
	void Update () {

		TimeZone zone = TimeZone.CurrentTimeZone;
		// Now is converted to UTC, so finishedAt is compared as a UTC time.
		TimeSpan timer = finishedAt.Subtract(zone.ToUniversalTime(DateTime.Now));

		timerText.text = timer.Days + "d " + timer.Hours + "h " + timer.Minutes + "m";
	}
}
