using UnityEngine;

/// <summary>
/// The player's holding mode ("gangsta" mode), toggled by the Gangsta input on the player who has
/// control. Every change, from the input or from outside (death turns it off), tells the
/// GangstaModeHandler to start or stop this player's music.
/// </summary>
public class Holding : MonoBehaviour
{
	/// <summary>
	/// FMOD event path of the holding-mode music.
	/// </summary>
	public string soundEvent = string.Empty;

	private bool m_isGMode;

	private HasControl m_hasControl;

	public bool isGMode
	{
		get
		{
			return m_isGMode;
		}
		set
		{
			if (m_isGMode == value)
			{
				return;
			}
			m_isGMode = value;
			GangstaModeHandler.Instance.UpdateSound(GetComponent<Player>());
		}
	}

	private void Start()
	{
		m_hasControl = GetComponent<HasControl>();
	}

	private void Update()
	{
		if (m_hasControl != null && m_hasControl.hasControl && TABGInput.PlayerActions.Instance.Gangsta.WasPressed)
		{
			isGMode = !isGMode;
		}
	}
}
