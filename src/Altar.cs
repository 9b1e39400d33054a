/*
 * Interactable altar whose prompt depends on the local player's souls and on whether teammates are
 * dead. Interacting opens the blessing menu with m_altarSummon.
 */
using System;
using UnityEngine;
using Landfall.Network;
public class Altar : Interactable
{
	private string HAS_SOUL_PROMPT;

	private string NO_SOULS_PROMPT;

	private string BLESSING_PROMPT;

	private PhotonServerHandler m_ServerHandler;

	private void Start()
	{
		m_ServerHandler = UnityEngine.Object.FindObjectOfType<PhotonServerHandler>();
		// The prompts embed the interact binding as it is at Start, so a later rebind is not
		// shown.
		HAS_SOUL_PROMPT = $"PRESS [ {TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact)} ] TO SUMMON BACK YOUR FRIENDS";
		BLESSING_PROMPT = $"PRESS [ {TABGInput.PlayerActions.GetCurrentBinds(TABGInput.PlayerActions.Instance.m_Interact)} ] TO GET A BLESSING";
		NO_SOULS_PROMPT = $"YOU NEED SOULS TO USE THIS ALTAR!";
	}

	public override string GetPrompt()
	{
		// Without souls, the no-souls prompt is shown whatever the teammates' state.
		if (Player.localPlayer.m_inventory.GetCountOfSoulsInInventory() > 0)
		{
			if (!m_ServerHandler.HasDeadTeamMates())
			{
				return BLESSING_PROMPT;
			}
			return HAS_SOUL_PROMPT;
		}
		return NO_SOULS_PROMPT;
	}

	public override void Interact()
	{
		// Opens the menu without checking the soul count itself.
		Player.localPlayer.BlessingMenu.Open(Player.localPlayer.m_altarSummon);
	}
}
