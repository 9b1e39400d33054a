using UnityEngine;

/// <summary>
/// A singleton component: Instance creates one on a new kept object the first time it is needed,
/// an instance placed in a scene registers itself when it awakes, and a destroyed instance is
/// forgotten. HasInstance never creates one, so teardown code can ask safely.
/// </summary>
public class GlobalInstance<T> : MonoBehaviour where T : GlobalInstance<T>
{
	private static T m_instance;

	public static T Instance
	{
		get
		{
			if (m_instance == null)
			{
				GameObject holder = new GameObject(typeof(T).Name);
				Object.DontDestroyOnLoad(holder);
				m_instance = holder.AddComponent<T>();
			}
			return m_instance;
		}
	}

	public static bool HasInstance
	{
		get
		{
			return m_instance != null;
		}
	}

	protected virtual void Awake()
	{
		if (m_instance == null)
		{
			m_instance = (T)this;
		}
	}

	protected virtual void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}
}
