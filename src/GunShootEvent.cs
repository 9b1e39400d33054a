/*
 * Hooks onto the parent gun's shots so each one fires the inspector's UnityEvent; without a gun
 * nothing is hooked.
 */
using UnityEngine;
using UnityEngine.Events;

public class GunShootEvent : MonoBehaviour
{
	public UnityEvent shootEvent;

	void Start()
	{
		Gun gun = GetComponentInParent<Gun>();
		if (gun) {
			gun.AddShootAction(ShootEvent);
		}
	}

	public void ShootEvent() {
		shootEvent.Invoke();
	}
}
