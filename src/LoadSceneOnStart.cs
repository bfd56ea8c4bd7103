/*
 * Loads the scene named by scene through SceneLoader, on Start unless loadOnStart is cleared, or
 * whenever LoadScene is called.
 */
using UnityEngine;

public class LoadSceneOnStart : MonoBehaviour
{
	public string scene;

	public bool loadOnStart = true;

	public void Start ()
	{
		if (loadOnStart)
		{
			LoadScene();
		}
	}

	public void LoadScene ()
	{
		SceneLoader.LoadScene(scene);
	}
}
