/*
 * Launches a flare forward at vel, holds it at its spawn height every frame, plays a bounce sound
 * on every collision, and destroys itself after timeDie seconds. Before it is destroyed, it tells
 * a child ShotParticleController to clear its particles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent (typeof (Rigidbody))]
public class BengalController : MonoBehaviour
{
	public float vel = 10f;
	public float timeDie = 5f;

	public AudioSource bounceSource;

	private Rigidbody _thisRigidbody;
	private float _startingY;

	private void Start ()
	{
		_thisRigidbody = GetComponent<Rigidbody> ();
		_thisRigidbody.velocity = transform.forward * vel;

		_startingY = _thisRigidbody.position.y;

		StartCoroutine (DestroyShot());
	}

	private void Update ()
	{
		// Overwrites y every frame so collisions cannot lift or drop the flare.
		_thisRigidbody.position = new Vector3(_thisRigidbody.position.x, _startingY, _thisRigidbody.position.z);
	}

	IEnumerator DestroyShot()
	{
		yield return new WaitForSeconds (timeDie);

		DestroyShotNow ();
	}

	void DestroyShotNow()
	{
		if (transform.childCount > 0) {
			transform.GetChild (0).GetComponent<ShotParticleController>().DestroyParticles();
		}

		Destroy (gameObject);
	}

	private void OnCollisionEnter (Collision collision)
	{
		bounceSource.Play ();
	}
}
