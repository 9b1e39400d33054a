/*
 * On Awake, disables every behaviour in sctipsToDisable and the RemoveMouse component on the root
 * object, and caches the root's CameraMovement and Holding. Instance finds the scene's component
 * on first use and caches it.
 */
using UnityEngine;
using System;
using Landfall.Network;
public class ADSDEBUGGER : MonoBehaviour
{
	public MonoBehaviour[] sctipsToDisable;

	private CameraMovement camMove;

	private Holding holding;

	private static ADSDEBUGGER instance;

	public static ADSDEBUGGER Instance
	{
		get
		{
			if (instance == null)
			{
				instance = UnityEngine.Object.FindObjectOfType<ADSDEBUGGER>();
			}
			return instance;
		}
	}

	private void Awake()
	{
		camMove = base.transform.root.GetComponentInChildren<CameraMovement>();
		holding = base.transform.root.GetComponent<Holding>();
		foreach (MonoBehaviour monoBehaviour in sctipsToDisable)
		{
			monoBehaviour.enabled = false;
		}
		// Throws if the root object has no RemoveMouse component.
		base.transform.root.GetComponent<RemoveMouse>().enabled = false;
	}
}
