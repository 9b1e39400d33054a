/*
 * Free-flying camera: while enabled it takes control away from the root's HasControl and flies
 * along the local player's camera axes; disabling hands control back.
 */
using UnityEngine;

public class GodCam : MonoBehaviour
{
	public Vector3 velocity = Vector3.zero;

	HasControl hasControl;

	void OnEnable()
	{
		if (!hasControl)
		{
			hasControl = base.transform.root.GetComponent<HasControl>();
		}
		hasControl.hasControl = false;
	}

	void OnDisable()
	{
		hasControl.hasControl = true;
	}

    void Update()
    {
        float mod = 1;

        if (Input.GetKey(KeyCode.LeftShift)) mod = 2;
        // Each held key adds 1, or 2 with Shift, per frame to velocity, which moves the object at
        // a fifth of its value per second.
        if (Input.GetKey(KeyCode.W)) velocity += Player.localPlayer.m_playerCamera.transform.forward * mod;
        if (Input.GetKey(KeyCode.S)) velocity += -Player.localPlayer.m_playerCamera.transform.forward * mod;
        if (Input.GetKey(KeyCode.A)) velocity += -Player.localPlayer.m_playerCamera.transform.right * mod;
        if (Input.GetKey(KeyCode.D)) velocity += Player.localPlayer.m_playerCamera.transform.right * mod;
        if (Input.GetKey(KeyCode.Space) || Input.GetKey(KeyCode.E)) velocity += Vector3.up * mod;
        if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.Q)) velocity += -Vector3.up * mod;

        transform.position += velocity * Time.deltaTime * 0.2f;
    }

    void FixedUpdate()
    {
        // Damps by 5% per physics step; after 10 steps without input, 0.95^10 leaves about 60%.
        velocity *= 0.95f;
    }
}
