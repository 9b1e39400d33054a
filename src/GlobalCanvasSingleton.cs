using UnityEngine;

/// <summary>
/// The canvas that survives scene loads and holds the message box. Creates itself on first use.
/// </summary>
public class GlobalCanvasSingleton : MonoBehaviour
{
	private static GlobalCanvasSingleton s_Instance;

	private readonly UIMessageBox m_UIMessageBox = new UIMessageBox();

	public static GlobalCanvasSingleton Instance
	{
		get
		{
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType<GlobalCanvasSingleton>();
			}
			if (s_Instance == null)
			{
				GameObject canvas = new GameObject("GlobalCanvas");
				DontDestroyOnLoad(canvas);
				s_Instance = canvas.AddComponent<GlobalCanvasSingleton>();
			}
			return s_Instance;
		}
	}

	public UIMessageBox UIMessageBox
	{
		get
		{
			return m_UIMessageBox;
		}
	}

	private void Awake()
	{
		if (s_Instance != null && s_Instance != this)
		{
			Destroy(gameObject);
			return;
		}
		s_Instance = this;
		DontDestroyOnLoad(gameObject);
	}
}
