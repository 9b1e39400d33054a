using UnityEngine;

/// <summary>
/// The player's pitch pivot (a child of the yaw pivot): tilts by the vertical mouse movement while
/// its player has control and no interface holds the input, clamped to maxAngle up or down.
/// </summary>
public class MouseYLook : MonoBehaviour
{
	public float sensitivity = 2f;

	public float maxAngle = 85f;

	private HasControl m_hasControl;

	private void Start()
	{
		m_hasControl = GetComponentInParent<HasControl>();
	}

	private void Update()
	{
		if (m_hasControl == null || !m_hasControl.hasControl || Player.IsInterface())
		{
			return;
		}
		float delta = Input.GetAxis("Mouse Y") * sensitivity;
		if (delta == 0f)
		{
			return;
		}
		// The current pitch is read back from the pivot, so a Player.LookAt in between is kept.
		// Looking up is a negative angle about the local x axis, so mouse up subtracts.
		Vector3 forward = transform.localRotation * Vector3.forward;
		float pitch = -Mathf.Asin(Mathf.Clamp(forward.y, -1f, 1f)) * Mathf.Rad2Deg;
		pitch = Mathf.Clamp(pitch - delta, -maxAngle, maxAngle);
		transform.localRotation = Quaternion.Euler(pitch, 0f, 0f);
	}
}
