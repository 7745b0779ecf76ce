/*
 * Its close button handler loads the scene named MainScene.
 */
using UnityEngine.SceneManagement;

public class DebugSceneScreen : BaseScreen
{
	public void OnCloseButtonClicked()
	{
	    SceneManager.LoadScene("MainScene");
	}
}
