/*
 * Turns a barrel struck by a "Shot"-tagged object into a server-spawned explosion, which is
 * removed two seconds later.
 */
using UnityEngine;
using UnityEngine.Networking;


public class BarrelController : NetworkBehaviour
{
	public GameObject explosionInstantiate;
	public float radiusScope = 3f;

	private void OnCollisionEnter (Collision collision)
	{
		if (collision.transform.tag == "Shot") {
			CmdInstantiateExplosion ();
			Destroy (gameObject);
		}
	}

	[Command]
	void CmdInstantiateExplosion()
	{
		GameObject explosion = Instantiate (explosionInstantiate, transform.position, transform.rotation);	
		NetworkServer.Spawn(explosion);
		Destroy (explosion, 2f);
	}
}
