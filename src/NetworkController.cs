using UnityEngine;
using UnityEngine.Networking;


/// <summary>
/// Lives in PlayScene; starts the game that GameManager.StartGame asked for, hosted or joined.
/// </summary>
public class NetworkController : NetworkManager
{
	private void Start ()
	{
		if (GameManager.Instance.createServer) {
			StartHost ();
		} else {
			StartClient ();
		}
	}
}
