using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene names of the brawl maps by map index (the room's map byte). Creates itself on first use; the host fills the
/// list with its scenes.
/// </summary>
public class BrawlSceneDatabase
{
	private static BrawlSceneDatabase s_Instance;

	private List<string> m_Scenes = new List<string> { "Brawl" };

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
	private static void DropInstance()
	{
		s_Instance = null;
	}

	public static BrawlSceneDatabase Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = new BrawlSceneDatabase();
			}
			return s_Instance;
		}
	}

	public List<string> Scenes
	{
		get
		{
			return m_Scenes;
		}
	}

	public string GetSceneFromIndex(byte index)
	{
		return m_Scenes[index];
	}
}
