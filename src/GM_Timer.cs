/*
 * Counts a float timer down by frame time and writes it each frame as zero-padded minutes:seconds
 * into every listed TextMeshPro label; SetTimer restarts the count, and once it reaches zero the
 * labels show 00:00.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GM_Timer : MonoBehaviour
{
	public static GM_Timer instance;
	public List<TextMeshProUGUI> testsToUpdate = new List<TextMeshProUGUI>();
	public float currentTimer;
	public string displayTime;

	private void Awake()
	{
		instance = this;
	}
	private void OnDestroy()
	{
		instance = null;
	}

	public void SetTimer(float timeToCount, string timeTAG) {
		Debug.LogError($"Setting time: {timeToCount} Time: {timeTAG}" );
		currentTimer = timeToCount;
	}

	private void Update()
	{
		if (currentTimer > 0) {
			currentTimer -= Time.deltaTime;

			// Both parts round up, so 0.2 s left still reads 00:01; e.g. 125.3 gives ceil 126,
			// minutes floor(2.1) = 2 and seconds 126 % 60 = 6, shown as 02:06.
			int minutes = Mathf.FloorToInt(Mathf.Ceil(currentTimer) / 60);
			int seconds = Mathf.CeilToInt(currentTimer) % 60;

			displayTime = "";

			if (minutes < 10) {
				displayTime = "0";
			}

			displayTime += minutes.ToString("F0");
			displayTime += ":";

			if (seconds < 10) {
				displayTime += "0";
			}

			displayTime += seconds.ToString("F0");
		}
		else
		{
			currentTimer = 0;
			displayTime = "00:00";
		}

		for(int i = 0; i < testsToUpdate.Count; ++i) {
			testsToUpdate[i].text = displayTime;
		}
	}
}
