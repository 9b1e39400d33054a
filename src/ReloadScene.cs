using UnityEngine.SceneManagement;

/// <summary>
/// Back to the menu scene.
/// </summary>
public static class ReloadScene
{
	public const string MENU_SCENE = "MainMenu";

	public static void LoadMenuSceneNow()
	{
		SceneManager.LoadScene(MENU_SCENE);
	}
}
