/*
 * On Start, submits its keys to the toggler if one exists.
 */
using UnityEngine;

public class GM_UI_TogglerObject : MonoBehaviour
{
	public string[] keys;

	private void Start()
	{
		if (GM_UI_Toggler.instance) {
			GM_UI_Toggler.instance.CheckMe(this);
		}
	}
}
