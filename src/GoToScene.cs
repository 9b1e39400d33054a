/*
 * Loads the named scene on request, first leaving the online session when goOffline is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Landfall.Network;

public class GoToScene : MonoBehaviour
{
	public string sceneName = "";
	public bool goOffline;

	public void GoToSceneByName()
	{
		if(goOffline)
			PhotonServerConnector.GoOffline();

		SceneManager.LoadScene(sceneName);
	}

}
