using UnityEngine;

/// <summary>
/// The game's input actions. Each action comes twice in PlayerActions: the raw m_X reads its bound
/// key live from the engine's Input, and X holds the edges HaxInput derives from it every frame.
/// </summary>
public static class TABGInput
{
	/// <summary>
	/// One button. Bound (raw) buttons read IsPressed from their key; unbound (edge) buttons keep
	/// whatever HaxInput writes.
	/// </summary>
	public class PlayerAction
	{
		private readonly bool m_isBound;

		private readonly KeyCode m_binding;

		private bool m_isPressed;

		public bool WasPressed;

		public bool WasReleased;

		public PlayerAction()
		{
		}

		public PlayerAction(KeyCode binding)
		{
			m_isBound = true;
			m_binding = binding;
		}

		public KeyCode Binding
		{
			get
			{
				return m_binding;
			}
		}

		public bool IsPressed
		{
			get
			{
				if (m_isBound)
				{
					return Input.GetKey(m_binding);
				}
				return m_isPressed;
			}
			set
			{
				m_isPressed = value;
			}
		}
	}

	/// <summary>
	/// The player's actions with their default bindings. Created on first use; a reset of the
	/// engine host drops it, so the next use starts with no edges held over.
	/// </summary>
	public class PlayerActions
	{
		private static PlayerActions m_instance;

		public static PlayerActions Instance
		{
			get
			{
				if (m_instance == null)
				{
					m_instance = new PlayerActions();
				}
				return m_instance;
			}
		}

		[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
		private static void DropInstance()
		{
			m_instance = null;
		}

		/// <summary>
		/// The name of the key bound to an action, e.g. "E".
		/// </summary>
		public static string GetCurrentBinds(PlayerAction action)
		{
			return action.Binding.ToString();
		}

		public PlayerAction Fire = new PlayerAction();
		public PlayerAction m_Fire = new PlayerAction(KeyCode.Mouse0);

		public PlayerAction AimDownSight = new PlayerAction();
		public PlayerAction m_AimDownSight = new PlayerAction(KeyCode.Mouse1);

		public PlayerAction NextFiringMode = new PlayerAction();
		public PlayerAction m_NextFiringMode = new PlayerAction(KeyCode.B);

		public PlayerAction Sprint = new PlayerAction();
		public PlayerAction m_Sprint = new PlayerAction(KeyCode.LeftShift);

		public PlayerAction Jump = new PlayerAction();
		public PlayerAction m_Jump = new PlayerAction(KeyCode.Space);

		public PlayerAction Crouch = new PlayerAction();
		public PlayerAction m_Crouch = new PlayerAction(KeyCode.LeftControl);

		public PlayerAction Prone = new PlayerAction();
		public PlayerAction m_Prone = new PlayerAction(KeyCode.Z);

		public PlayerAction Gangsta = new PlayerAction();
		public PlayerAction m_Gangsta = new PlayerAction(KeyCode.G);

		public PlayerAction Interact = new PlayerAction();
		public PlayerAction m_Interact = new PlayerAction(KeyCode.E);

		public PlayerAction Reload = new PlayerAction();
		public PlayerAction m_Reload = new PlayerAction(KeyCode.R);

		public PlayerAction Holster = new PlayerAction();
		public PlayerAction m_Holster = new PlayerAction(KeyCode.X);

		public PlayerAction OpenMap = new PlayerAction();
		public PlayerAction m_OpenMap = new PlayerAction(KeyCode.M);

		public PlayerAction PlaceMarker = new PlayerAction();
		public PlayerAction m_PlaceMarker = new PlayerAction(KeyCode.Mouse2);

		public PlayerAction PrimarySlot = new PlayerAction();
		public PlayerAction m_PrimarySlot = new PlayerAction(KeyCode.Alpha1);

		public PlayerAction SecondarySlot = new PlayerAction();
		public PlayerAction m_SecondarySlot = new PlayerAction(KeyCode.Alpha2);

		public PlayerAction ThirdSlot = new PlayerAction();
		public PlayerAction m_ThirdSlot = new PlayerAction(KeyCode.Alpha3);

		public PlayerAction GrenadeSlot = new PlayerAction();
		public PlayerAction m_GrenadeSlot = new PlayerAction(KeyCode.Alpha4);

		public PlayerAction ToggleDualWield = new PlayerAction();
		public PlayerAction m_ToggleDualWield = new PlayerAction(KeyCode.V);

		public PlayerAction Inventory = new PlayerAction();
		public PlayerAction m_Inventory = new PlayerAction(KeyCode.Tab);
	}
}
