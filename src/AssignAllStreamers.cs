using UnityEngine;

/// <summary>
/// Points the world streamers under this object at the transform they should follow.
/// </summary>
public class AssignAllStreamers : MonoBehaviour
{
	public void AssignToStreamer(Transform target)
	{
		foreach (SoltanixStreaming streamer in GetComponentsInChildren<SoltanixStreaming>())
		{
			streamer.SetNewCamera(target);
		}
	}

	public void SetStreamerTransform(Transform target)
	{
		AssignToStreamer(target);
	}
}
