/*
 * Fires the inspector-assigned UnityEvent whenever DoWinGame is called, reached through a static
 * instance kept from Awake to OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class GM_WinGame : MonoBehaviour
{
    public UnityEvent unityEvent;
    public static GM_WinGame instance;

	private void Awake()
	{
		instance = this;
	}

	private void OnDestroy()
	{
		instance = null;
	}


	public void DoWinGame(string eventTag) {
        unityEvent.Invoke();
    }
}
