/*
 * Deactivates any UI object that shares at least one key string with KeysToDisable; objects ask to
 * be checked through the static instance.
 */
using UnityEngine;

public class GM_UI_Toggler : MonoBehaviour
{
	public static GM_UI_Toggler instance;
	public string[] KeysToDisable;
	private void Awake()
	{
		instance = this;
	}


	public void CheckMe(GM_UI_TogglerObject checkedObject) {
		for(int i = 0; i < KeysToDisable.Length; ++i) {
			for(int j = 0; j < checkedObject.keys.Length; ++j) {
				if (KeysToDisable[i] == checkedObject.keys[j]) {
					checkedObject.gameObject.SetActive(false);
				}
			}
		}
	}

	private void OnDestroy()
	{
		instance = null;
	}
}
