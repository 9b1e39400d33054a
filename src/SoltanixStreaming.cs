/*
 * Keeps only the terrain tiles near the camera active. Init mirrors each child of the terrain's
 * root object as a 256-unit box proxy high above the map, linked back to its tile through
 * PublicGameObject. Each frame, Switch casts nine rays down through the proxies around the camera,
 * activates the tiles it hits and deactivates the other active tiles. Switch reads root, so Init
 * must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class SoltanixStreaming : MonoBehaviour
{
	private Transform m_camera;

	public LayerMask mask;

	private Transform root;

	private int size = 256;

	private List<Transform> toDisable = new List<Transform>();

	private void Start()
	{
		Init();
	}

	public void SetNewCamera(Transform cam)
	{
		m_camera = cam;
	}

	private void Update()
	{
		if (m_camera == null)
		{
			// Until a camera is set or the local player has one, Update does nothing.
			m_camera = Player.localPlayer?.m_playerCamera?.transform;
			if (m_camera == null)
			{
				return;
			}
		}
		Switch();
	}

	private void Switch()
	{
		// Marks every active tile for disabling; DoRay then removes the tiles in range.
		toDisable = new List<Transform>();
		for (int i = 0; i < root.childCount; i++)
		{
			if (root.GetChild(i).gameObject.activeSelf)
			{
				toDisable.Add(root.GetChild(i));
			}
		}
		// Snaps to the nearest cell centre: x 300 minus 128 is 172, which rounds to 256, and
		// adding 128 gives 384.
		Vector3 playerPos = m_camera.position - Offset();
		playerPos.x = Mathf.RoundToInt(playerPos.x / size) * size;
		playerPos.z = Mathf.RoundToInt(playerPos.z / size) * size;
		playerPos += Offset();
		playerPos.y = 15000f + size * 0.5f;
		// During a boss fight no rays are cast, so every active tile is turned off.
		if (!BossFightHandler.IN_BOSS_FIGHT)
		{
			DoRay(playerPos, -1f, -1f);
			DoRay(playerPos, -1f, 0f);
			DoRay(playerPos, -1f, 1f);
			DoRay(playerPos, 0f, -1f);
			DoRay(playerPos, 0f, 0f);
			DoRay(playerPos, 0f, 1f);
			DoRay(playerPos, 1f, -1f);
			DoRay(playerPos, 1f, 0f);
			DoRay(playerPos, 1f, 1f);
		}
		for (int j = 0; j < toDisable.Count; j++)
		{
			toDisable[j].gameObject.SetActive(false);
		}
	}

	private void DoRay(Vector3 playerPos, float x, float z)
	{
		RaycastHit hitInfo;
		// The x argument steps along world z and z along world x. From y 15128, a 1000-unit ray
		// reaches proxies spanning 14372 to 14628.
		Physics.Raycast(new Ray(playerPos + Vector3.forward * size * x + Vector3.right * size * z, Vector3.down * 2f), out hitInfo, 1000f);
		if (hitInfo.transform)
		{
			Debug.DrawLine(playerPos + Vector3.forward * size * x + Vector3.right * size * z, hitInfo.point, Color.red);
			// Anything the ray hits must carry PublicGameObject, or this line throws.
			if (!hitInfo.transform.GetComponent<PublicGameObject>().publicGameObject.activeSelf)
			{
				hitInfo.transform.GetComponent<PublicGameObject>().publicGameObject.SetActive(true);
			}
			toDisable.Remove(hitInfo.transform.GetComponent<PublicGameObject>().publicGameObject.transform);
		}
	}

	public void Init()
	{
		root = UnityEngine.Object.FindObjectOfType<Terrain>().transform.root;
		for (int i = 0; i < root.childCount; i++)
		{
			GameObject proxy = new GameObject(root.GetChild(i).name);
			proxy.transform.parent = base.transform;
			// Adding the half-cell offset centres the proxy over the tile, which lines up with the
			// snapped ray origins.
			proxy.transform.position = root.GetChild(i).position + Offset() + Vector3.up * 14500f;
			proxy.transform.rotation = root.GetChild(i).rotation;
			proxy.transform.localScale = Vector3.one * size;
			proxy.AddComponent<BoxCollider>();
			proxy.AddComponent<PublicGameObject>().publicGameObject = root.GetChild(i).gameObject;
			proxy.layer = 27;
		}
	}

	private Vector3 Offset()
	{
		return Vector3.forward * size * 0.5f + Vector3.right * size * 0.5f;
	}
}
