/*
 * Moves a shot forward at a fixed height and destroys it after timeDie seconds. Every collision
 * spawns waves and plays a bounce sound. Hitting a player or a barrel destroys the shot at once,
 * after it clears a child particle controller. The _hit flag keeps a single shot from calling Hit
 * twice.
 */
using System.Collections;
using UnityEngine;


[RequireComponent (typeof (Rigidbody))]
public class ShotController : MonoBehaviour
{
	public GameObject wavesInstantiate;

	public float vel = 10f;
	public float timeDie = 5f;

	public AudioSource bounceSource;

	private Rigidbody _thisRigidbody;
	private float _startingY;
	private bool _hit = false;

	/// <summary>
	/// Velocity and height are captured in Awake, so the shot starts moving as soon as it is
	/// instantiated.
	/// </summary>
	private void Awake ()
	{
		_thisRigidbody = GetComponent<Rigidbody> ();
		_thisRigidbody.velocity = transform.forward * vel;

		_startingY = _thisRigidbody.position.y;

		StartCoroutine (DestroyShot ());
	}

	private void Update ()
	{
		_thisRigidbody.position = new Vector3 (_thisRigidbody.position.x, _startingY, _thisRigidbody.position.z);
	}

	IEnumerator DestroyShot ()
	{
		yield return new WaitForSeconds (timeDie);

		DestroyShotNow();
	}

	void DestroyShotNow ()
	{
		if (transform.childCount > 0) {
			ShotParticleController shotParticleController = transform.GetChild (0).GetComponent<ShotParticleController>();

			if (shotParticleController != null) {
				shotParticleController.DestroyParticles();
			}
		}

		Destroy (gameObject);
	}
	
	private void OnCollisionEnter (Collision collision)
	{
		if (_hit)
			return;
		
		if (collision.transform.tag == "Player") {
			PlayerController player = collision.gameObject.GetComponent<PlayerController> ();

			if (player != null) {
				_hit = true;
				
				player.Hit ();

				StopCoroutine ("DestroyShot");
				DestroyShotNow ();
			}
		} else if (collision.transform.tag == "Barrel") {
			StopCoroutine ("DestroyShot");
			DestroyShotNow ();
		}            

		// FromToRotation(up, up) is the identity rotation, so the wave spawns 0.2 units back along
		// world z from the first contact point.
		Quaternion rotDir = Quaternion.FromToRotation (Vector3.up, Vector3.up);
		Instantiate (wavesInstantiate, collision.contacts [0].point - rotDir * new Vector3 (0f, 0f, 0.2f), rotDir);

		bounceSource.Play ();
	}
}
