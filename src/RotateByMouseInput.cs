using UnityEngine;

/// <summary>
/// The player's yaw pivot: turns about its up axis by the horizontal mouse movement while its
/// player has control and no interface holds the input.
/// </summary>
public class RotateByMouseInput : MonoBehaviour
{
	public float sensitivity = 2f;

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
		float yaw = Input.GetAxis("Mouse X") * sensitivity;
		if (yaw != 0f)
		{
			transform.Rotate(new Vector3(0f, yaw, 0f));
		}
	}
}
