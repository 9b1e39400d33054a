/*
 * Fires the inspector-assigned UnityEvent whenever DoWinRound is called, reached through a static
 * instance kept from Awake to OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class GM_WinRound : MonoBehaviour
{
	public UnityEvent unityEvent;
	public static GM_WinRound instance;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}


	public void DoWinRound(string eventTag) {
		unityEvent.Invoke();
	}
}
