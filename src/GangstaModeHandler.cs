/*
 * Keeps one FMOD event instance per registered player, positioned at the player's hip every frame,
 * and keeps them in step: any instance that starts copies the timeline position of one already
 * playing, or the last saved position if none is. Registration creates the instance, UpdateSound
 * starts or stops it as the held item's isGMode flag changes, and UnregisterPlayer stops and
 * releases it.
 */
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class GangstaModeHandler : GlobalInstance<GangstaModeHandler>
{
	private class PlayerSoundInfo
	{
		public Player m_player;

		public EventInstance m_soundInstance;
	}

	private List<PlayerSoundInfo> m_soundInfos = new List<PlayerSoundInfo>();

	private int m_soundTime;

	public void RegisterNewPlayer(Player player)
	{
		if (player == null)
		{
			return;
		}
		EventInstance eventInstance = RuntimeManager.CreateInstance(player.m_holding.soundEvent);
		PlayerSoundInfo soundInfo = new PlayerSoundInfo
		{
			m_player = player,
			m_soundInstance = eventInstance
		};
		m_soundInfos.Add(soundInfo);
		if (player.m_holding.isGMode)
		{
			PlaySound(eventInstance, player.m_characterGearHandler.IsSetBonusActive(Gear.SetBonus.TRI_POLOSKI, 2));
		}
	}

	private int GetCurrentSoundTime()
	{
		// Returns the first playing instance's position in milliseconds, e.g. 4200 if one is 4.2 s
		// in, so a newly started instance joins in sync; with none playing, the saved m_soundTime
		// is used.
		for (int i = 0; i < m_soundInfos.Count; i++)
		{
			FMOD.Studio.PLAYBACK_STATE playbackState = new FMOD.Studio.PLAYBACK_STATE();
			m_soundInfos[i].m_soundInstance.getPlaybackState(ref playbackState);
			if (playbackState == FMOD.Studio.PLAYBACK_STATE.PLAYING)
			{
				int timelinePosition;
				m_soundInfos[i].m_soundInstance.getTimelinePosition(out timelinePosition);
				return timelinePosition;
			}
		}
		return m_soundTime;
	}

	public void UnregisterPlayer(Player player)
	{
		for (int i = 0; i < m_soundInfos.Count; i++)
		{
			if (m_soundInfos[i].m_player != player)
			{
				continue;
			}
			// Saving the position only when the last instance goes means a later registration
			// resumes where the sound left off.
			if (m_soundInfos.Count == 1)
			{
				m_soundInfos[i].m_soundInstance.getTimelinePosition(out m_soundTime);
			}
			m_soundInfos[i].m_soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
			m_soundInfos[i].m_soundInstance.release();
			m_soundInfos.RemoveAt(i);
			break;
		}
	}

	private void PlaySound(EventInstance soundInstance, bool tripol = false)
	{
		m_soundTime = GetCurrentSoundTime();
		soundInstance.setTimelinePosition(m_soundTime);
		soundInstance.setParameterValue("TRI_POLOSKI", tripol ? 1 : 0);
		soundInstance.start();
	}

	public void UpdateSound(Player player)
	{
		int index = -1;
		for (int i = 0; i < m_soundInfos.Count; i++)
		{
			if (m_soundInfos[i].m_player == player)
			{
				index = i;
				break;
			}
		}
		if (index == -1)
		{
			return;
		}
		if (player.m_holding.isGMode)
		{
			PlaySound(m_soundInfos[index].m_soundInstance, player.m_characterGearHandler.IsSetBonusActive(Gear.SetBonus.TRI_POLOSKI, 2));
			return;
		}
		// Stopped but not released or removed, so a later mode change can restart this same
		// instance.
		m_soundInfos[index].m_soundInstance.getTimelinePosition(out m_soundTime);
		m_soundInfos[index].m_soundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
	}

	private void Update()
	{
		int count = m_soundInfos.Count;
		for (int i = 0; i < count; i++)
		{
			m_soundInfos[i].m_soundInstance.set3DAttributes(m_soundInfos[i].m_player.m_hip.transform.position.To3DAttributes());
		}
	}
}
