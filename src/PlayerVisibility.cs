using System.Collections.Generic;
using UnityEngine;
using Landfall.Network;

/// <summary>
/// The menu's view of the other party members (name and gear); the connector passes every change.
/// </summary>
public class PlayerVisibility : MonoBehaviour
{
	private List<SteamPlayerWrapper> m_Members = new List<SteamPlayerWrapper>();

	public List<SteamPlayerWrapper> Members
	{
		get
		{
			return m_Members;
		}
	}

	public void MembersUpdated(List<SteamPlayerWrapper> others)
	{
		m_Members = new List<SteamPlayerWrapper>(others);
	}
}
