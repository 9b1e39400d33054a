// Stand-in for the engine (UnityEngine.SceneManagement), headless: scenes are built by code the host registers with
// EngineHost.RegisterScene. LoadScene during a frame loads at the end of that frame; between frames it loads at once.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		private readonly string m_Name;
		private readonly int m_BuildIndex;

		internal Scene(string name, int buildIndex)
		{
			m_Name = name;
			m_BuildIndex = buildIndex;
		}

		public string name
		{
			get { return m_Name ?? string.Empty; }
		}

		public int buildIndex
		{
			get { return m_BuildIndex; }
		}
	}

	public static class SceneManager
	{
		internal static Scene s_Active = new Scene(string.Empty, -1);

		public static Scene GetActiveScene()
		{
			return s_Active;
		}

		public static void LoadScene(string sceneName)
		{
			EngineHost.RequestScene(sceneName, -1);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			EngineHost.RequestScene(null, sceneBuildIndex);
		}
	}
}
