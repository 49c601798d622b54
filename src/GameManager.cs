/*
 * A singleton that persists across scene loads and quits on Escape. StartGame stores the
 * createServer choice, loads PlayScene and asks ScoreManager to reset both hit counts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;


public class GameManager : MonoBehaviour
{
	public static GameManager Instance
	{
		get;
		set;
	}

	public bool createServer
	{
		get;
		set;
	}

	private void Awake ()
	{
		Instance = this;
		DontDestroyOnLoad (gameObject);
	}

	private void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			Application.Quit ();
		}
	}

	public void StartGame(bool createServer)
	{
		this.createServer = createServer;

		SceneManager.LoadScene ("PlayScene");

		ScoreManager.Instance.ResetHits ();
	}
}
