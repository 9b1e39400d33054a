/*
 * Turns the raw held state of each player action into per-frame held, pressed and released flags.
 * For every action the m_ field is the raw state, while the plain field is the view other code
 * reads. Each frame both edge flags are cleared, one of them is set if the raw state differs from
 * last frame's copy, and then the copy is refreshed. Comparing before copying is what makes an
 * edge visible for exactly one frame.
 */
using UnityEngine;

public class HaxInput : MonoBehaviour
{
	/// <summary>
	/// A plain pair of flags for one button's held and just-pressed state.
	/// </summary>
	public class Button
	{
		public bool isHolding;

		public bool wasPressed;
	}

	/// <summary>
	/// Assigned in Start rather than Awake, so it is set only once this object's Start has run.
	/// </summary>
	public static HaxInput Instance;

	private TABGInput.PlayerActions m_PlayerActions;

	private void Start()
	{
		// Update relies on this reference, and Unity calls Start before the first Update.
		m_PlayerActions = TABGInput.PlayerActions.Instance;
		Instance = this;
	}

	private void Update()
	{
		// E.g. raw Fire goes true on frame 1 while the copy is still false, so WasPressed is set
		// and the copy becomes true; on frame 2 both match and neither flag is set; when raw turns
		// false, WasReleased is set for one frame.
		m_PlayerActions.Fire.WasPressed = false;
		m_PlayerActions.Fire.WasReleased = false;

		if (m_PlayerActions.m_Fire.IsPressed && !m_PlayerActions.Fire.IsPressed)
		{
			m_PlayerActions.Fire.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Fire.IsPressed && m_PlayerActions.Fire.IsPressed)
		{
			m_PlayerActions.Fire.WasReleased = true;
		}
		m_PlayerActions.Fire.IsPressed = m_PlayerActions.m_Fire.IsPressed;
		
		// Aiming uses the same pattern: holding the aim input for many frames yields one
		// WasPressed at the start and one WasReleased at the end.
		m_PlayerActions.AimDownSight.WasPressed = false;
		m_PlayerActions.AimDownSight.WasReleased = false;

		if (m_PlayerActions.m_AimDownSight.IsPressed && !m_PlayerActions.AimDownSight.IsPressed)
		{
			m_PlayerActions.AimDownSight.WasPressed = true;
		}
		else if (!m_PlayerActions.m_AimDownSight.IsPressed && m_PlayerActions.AimDownSight.IsPressed)
		{
			m_PlayerActions.AimDownSight.WasReleased = true;
		}
		m_PlayerActions.AimDownSight.IsPressed = m_PlayerActions.m_AimDownSight.IsPressed;
		
		// Clearing first means a single tap cannot trigger the firing-mode switch on two frames in
		// a row.
		m_PlayerActions.NextFiringMode.WasPressed = false;
		m_PlayerActions.NextFiringMode.WasReleased = false;

		if (m_PlayerActions.m_NextFiringMode.IsPressed && !m_PlayerActions.NextFiringMode.IsPressed)
		{
			m_PlayerActions.NextFiringMode.WasPressed = true;
		}
		else if (!m_PlayerActions.m_NextFiringMode.IsPressed && m_PlayerActions.NextFiringMode.IsPressed)
		{
			m_PlayerActions.NextFiringMode.WasReleased = true;
		}
		m_PlayerActions.NextFiringMode.IsPressed = m_PlayerActions.m_NextFiringMode.IsPressed;
		
		// Scripts whose Update runs before this one in a frame see last frame's Sprint values.
		m_PlayerActions.Sprint.WasPressed = false;
		m_PlayerActions.Sprint.WasReleased = false;

		if (m_PlayerActions.m_Sprint.IsPressed && !m_PlayerActions.Sprint.IsPressed)
		{
			m_PlayerActions.Sprint.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Sprint.IsPressed && m_PlayerActions.Sprint.IsPressed)
		{
			m_PlayerActions.Sprint.WasReleased = true;
		}
		m_PlayerActions.Sprint.IsPressed = m_PlayerActions.m_Sprint.IsPressed;
		
		// The if and else if are exclusive, so Jump never reports both a press and a release in
		// one frame.
		m_PlayerActions.Jump.WasPressed = false;
		m_PlayerActions.Jump.WasReleased = false;

		if (m_PlayerActions.m_Jump.IsPressed && !m_PlayerActions.Jump.IsPressed)
		{
			m_PlayerActions.Jump.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Jump.IsPressed && m_PlayerActions.Jump.IsPressed)
		{
			m_PlayerActions.Jump.WasReleased = true;
		}
		m_PlayerActions.Jump.IsPressed = m_PlayerActions.m_Jump.IsPressed;
		
		// For Crouch, raw held with the copy held sets neither flag, and raw released with the
		// copy held sets WasReleased.
		m_PlayerActions.Crouch.WasPressed = false;
		m_PlayerActions.Crouch.WasReleased = false;

		if (m_PlayerActions.m_Crouch.IsPressed && !m_PlayerActions.Crouch.IsPressed)
		{
			m_PlayerActions.Crouch.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Crouch.IsPressed && m_PlayerActions.Crouch.IsPressed)
		{
			m_PlayerActions.Crouch.WasReleased = true;
		}
		m_PlayerActions.Crouch.IsPressed = m_PlayerActions.m_Crouch.IsPressed;
		

		// If IsPressed were copied before the comparison, raw and copy would always match and
		// Prone would never report an edge.
		m_PlayerActions.Prone.WasPressed = false;
		m_PlayerActions.Prone.WasReleased = false;

		if (m_PlayerActions.m_Prone.IsPressed && !m_PlayerActions.Prone.IsPressed)
		{
			m_PlayerActions.Prone.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Prone.IsPressed && m_PlayerActions.Prone.IsPressed)
		{
			m_PlayerActions.Prone.WasReleased = true;
		}
		m_PlayerActions.Prone.IsPressed = m_PlayerActions.m_Prone.IsPressed;
		
		// Gangsta gets the same treatment: WasPressed is true only on the first frame the raw
		// state is held.
		m_PlayerActions.Gangsta.WasPressed = false;
		m_PlayerActions.Gangsta.WasReleased = false;

		if (m_PlayerActions.m_Gangsta.IsPressed && !m_PlayerActions.Gangsta.IsPressed)
		{
			m_PlayerActions.Gangsta.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Gangsta.IsPressed && m_PlayerActions.Gangsta.IsPressed)
		{
			m_PlayerActions.Gangsta.WasReleased = true;
		}
		m_PlayerActions.Gangsta.IsPressed = m_PlayerActions.m_Gangsta.IsPressed;
		
		// For Interact, holding the key and releasing it three frames later gives WasPressed on
		// the first of those frames and WasReleased on the fourth.
		m_PlayerActions.Interact.WasPressed = false;
		m_PlayerActions.Interact.WasReleased = false;

		if (m_PlayerActions.m_Interact.IsPressed && !m_PlayerActions.Interact.IsPressed)
		{
			m_PlayerActions.Interact.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Interact.IsPressed && m_PlayerActions.Interact.IsPressed)
		{
			m_PlayerActions.Interact.WasReleased = true;
		}
		m_PlayerActions.Interact.IsPressed = m_PlayerActions.m_Interact.IsPressed;
		
		// Reload's flags are rewritten every frame, so a WasPressed not read in that frame is gone
		// by the next.
		m_PlayerActions.Reload.WasPressed = false;
		m_PlayerActions.Reload.WasReleased = false;

		if (m_PlayerActions.m_Reload.IsPressed && !m_PlayerActions.Reload.IsPressed)
		{
			m_PlayerActions.Reload.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Reload.IsPressed && m_PlayerActions.Reload.IsPressed)
		{
			m_PlayerActions.Reload.WasReleased = true;
		}
		m_PlayerActions.Reload.IsPressed = m_PlayerActions.m_Reload.IsPressed;
		
		// Holster follows the identical clear, compare and copy sequence.
		m_PlayerActions.Holster.WasPressed = false;
		m_PlayerActions.Holster.WasReleased = false;

		if (m_PlayerActions.m_Holster.IsPressed && !m_PlayerActions.Holster.IsPressed)
		{
			m_PlayerActions.Holster.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Holster.IsPressed && m_PlayerActions.Holster.IsPressed)
		{
			m_PlayerActions.Holster.WasReleased = true;
		}
		m_PlayerActions.Holster.IsPressed = m_PlayerActions.m_Holster.IsPressed;
		
		// Pressing and keeping the map key down gives a single WasPressed, not one per held frame.
		m_PlayerActions.OpenMap.WasPressed = false;
		m_PlayerActions.OpenMap.WasReleased = false;

		if (m_PlayerActions.m_OpenMap.IsPressed && !m_PlayerActions.OpenMap.IsPressed)
		{
			m_PlayerActions.OpenMap.WasPressed = true;
		}
		else if (!m_PlayerActions.m_OpenMap.IsPressed && m_PlayerActions.OpenMap.IsPressed)
		{
			m_PlayerActions.OpenMap.WasReleased = true;
		}
		m_PlayerActions.OpenMap.IsPressed = m_PlayerActions.m_OpenMap.IsPressed;
		
		// PlaceMarker follows the same pattern; WasReleased marks the frame the raw input is let
		// go.
		m_PlayerActions.PlaceMarker.WasPressed = false;
		m_PlayerActions.PlaceMarker.WasReleased = false;

		if (m_PlayerActions.m_PlaceMarker.IsPressed && !m_PlayerActions.PlaceMarker.IsPressed)
		{
			m_PlayerActions.PlaceMarker.WasPressed = true;
		}
		else if (!m_PlayerActions.m_PlaceMarker.IsPressed && m_PlayerActions.PlaceMarker.IsPressed)
		{
			m_PlayerActions.PlaceMarker.WasReleased = true;
		}
		m_PlayerActions.PlaceMarker.IsPressed = m_PlayerActions.m_PlaceMarker.IsPressed;
		
		// The four slot actions, starting here with PrimarySlot, each get independent edge flags,
		// so pressing two slot keys together sets WasPressed on both.
		m_PlayerActions.PrimarySlot.WasPressed = false;
		m_PlayerActions.PrimarySlot.WasReleased = false;

		if (m_PlayerActions.m_PrimarySlot.IsPressed && !m_PlayerActions.PrimarySlot.IsPressed)
		{
			m_PlayerActions.PrimarySlot.WasPressed = true;
		}
		else if (!m_PlayerActions.m_PrimarySlot.IsPressed && m_PlayerActions.PrimarySlot.IsPressed)
		{
			m_PlayerActions.PrimarySlot.WasReleased = true;
		}
		m_PlayerActions.PrimarySlot.IsPressed = m_PlayerActions.m_PrimarySlot.IsPressed;
		
		m_PlayerActions.SecondarySlot.WasPressed = false;
		m_PlayerActions.SecondarySlot.WasReleased = false;

		if (m_PlayerActions.m_SecondarySlot.IsPressed && !m_PlayerActions.SecondarySlot.IsPressed)
		{
			m_PlayerActions.SecondarySlot.WasPressed = true;
		}
		else if (!m_PlayerActions.m_SecondarySlot.IsPressed && m_PlayerActions.SecondarySlot.IsPressed)
		{
			m_PlayerActions.SecondarySlot.WasReleased = true;
		}
		m_PlayerActions.SecondarySlot.IsPressed = m_PlayerActions.m_SecondarySlot.IsPressed;
		
		m_PlayerActions.ThirdSlot.WasPressed = false;
		m_PlayerActions.ThirdSlot.WasReleased = false;

		if (m_PlayerActions.m_ThirdSlot.IsPressed && !m_PlayerActions.ThirdSlot.IsPressed)
		{
			m_PlayerActions.ThirdSlot.WasPressed = true;
		}
		else if (!m_PlayerActions.m_ThirdSlot.IsPressed && m_PlayerActions.ThirdSlot.IsPressed)
		{
			m_PlayerActions.ThirdSlot.WasReleased = true;
		}
		m_PlayerActions.ThirdSlot.IsPressed = m_PlayerActions.m_ThirdSlot.IsPressed;
		
		m_PlayerActions.GrenadeSlot.WasPressed = false;
		m_PlayerActions.GrenadeSlot.WasReleased = false;

		if (m_PlayerActions.m_GrenadeSlot.IsPressed && !m_PlayerActions.GrenadeSlot.IsPressed)
		{
			m_PlayerActions.GrenadeSlot.WasPressed = true;
		}
		else if (!m_PlayerActions.m_GrenadeSlot.IsPressed && m_PlayerActions.GrenadeSlot.IsPressed)
		{
			m_PlayerActions.GrenadeSlot.WasReleased = true;
		}
		m_PlayerActions.GrenadeSlot.IsPressed = m_PlayerActions.m_GrenadeSlot.IsPressed;
		
		// ToggleDualWield uses the same edges; only the frame of change sets a flag.
		m_PlayerActions.ToggleDualWield.WasPressed = false;
		m_PlayerActions.ToggleDualWield.WasReleased = false;

		if (m_PlayerActions.m_ToggleDualWield.IsPressed && !m_PlayerActions.ToggleDualWield.IsPressed)
		{
			m_PlayerActions.ToggleDualWield.WasPressed = true;
		}
		else if (!m_PlayerActions.m_ToggleDualWield.IsPressed && m_PlayerActions.ToggleDualWield.IsPressed)
		{
			m_PlayerActions.ToggleDualWield.WasReleased = true;
		}
		m_PlayerActions.ToggleDualWield.IsPressed = m_PlayerActions.m_ToggleDualWield.IsPressed;
		
		// Inventory is the last action handled; every action listed here is refreshed once per
		// Update.
		m_PlayerActions.Inventory.WasPressed = false;
		m_PlayerActions.Inventory.WasReleased = false;

		if (m_PlayerActions.m_Inventory.IsPressed && !m_PlayerActions.Inventory.IsPressed)
		{
			m_PlayerActions.Inventory.WasPressed = true;
		}
		else if (!m_PlayerActions.m_Inventory.IsPressed && m_PlayerActions.Inventory.IsPressed)
		{
			m_PlayerActions.Inventory.WasReleased = true;
		}
		m_PlayerActions.Inventory.IsPressed = m_PlayerActions.m_Inventory.IsPressed;
	}
}
