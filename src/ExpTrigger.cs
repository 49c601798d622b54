/*
 * Calls Hit on every Player-tagged collider that enters this trigger and has a PlayerController.
 */
using UnityEngine;


public class ExpTrigger : MonoBehaviour
{
	private void OnTriggerEnter (Collider other)
	{
		if (other.transform.tag == "Player") {
			PlayerController player = other.GetComponent<PlayerController> ();
			if (player != null) {
				player.Hit ();
			}
		}
	}
}
