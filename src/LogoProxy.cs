/*
 * Until a LogoScene has run, hides the next scene and spawns the logo sequence, which reveals it.
 */
using UnityEngine;

public class LogoProxy : MonoBehaviour
{
	[SerializeField]
	private LogoScene logoScenePrefab;

	[SerializeField]
	private GameObject nextScene;

	private void Awake()
	{
		if (!LogoScene.Shown)
		{
			nextScene.SetActive(false);
			Object.Instantiate(logoScenePrefab).NextScene = nextScene;
		}
	}
}
