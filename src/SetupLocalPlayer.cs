/*
 * Disables PlayerController on every copy not owned by this client, so only local input drives
 * movement.
 */
using UnityEngine;
using UnityEngine.Networking;


public class SetupLocalPlayer : NetworkBehaviour
{
	void Start ()
	{
		print ("Local player: " + isLocalPlayer);

		if (!isLocalPlayer) {
			GetComponent<PlayerController> ().enabled = false;
		}
	}
}
