/*
 * On Awake, adds a ProjectileSyncWatcher to the parent unless it already has one.
 */
using UnityEngine;
using Landfall.Network;
public class AddProjectileSyncerToParent : MonoBehaviour
{
	private void Awake()
	{
		if (!base.transform.parent.GetComponent<ProjectileSyncWatcher>())
		{
			base.transform.parent.gameObject.AddComponent<ProjectileSyncWatcher>();
		}
	}
}
