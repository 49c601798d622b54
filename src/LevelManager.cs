/*
 * Sets itself as Instance and instantiates the GM prefab if no GameManager exists yet.
 */
using UnityEngine;
using UnityEngine.Networking;


public class LevelManager : MonoBehaviour
{
	public static LevelManager Instance
	{
		get;
		set;
	}

	public GameObject GM;

	private void Awake ()
	{
		Instance = this;

		if (GameManager.Instance == null) {
			Instantiate (GM);
		}
	}
}
