/*
 * Drives a networked player. Each frame it reads axes and buttons to set the Rigidbody velocity,
 * turn toward the direction of movement, feed the animator and fire. Shots, flares and effects go
 * through Commands, so the server instantiates and spawns them, while local cooldown coroutines
 * gate repeats. When hit, the player reports to ScoreManager, is hidden and frozen for one second,
 * and then returns to the pose saved in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;


[RequireComponent (typeof (Rigidbody))]
public class PlayerController : NetworkBehaviour
{
	public GameObject bengalInstantiate;
	public GameObject shotInstantiate;
	public GameObject smokeInstantiate;
	public GameObject dieSoundInstantiate;

	public Transform shootingPoint;

	public float speedMove = 5f;
	public float speedRot = 10f;
	public float distanceStartShoots = 0.4f;

	public int countShoots = 5;
	public float angBetweenShots = 20f;

	public float timeBetweenBengals = 1f;
	public float timeBetweenShots = 2f;

	private Rigidbody _thisRigidbody;
	private SetupLocalPlayer _setupLocalPlayer;

	private Vector3 _startingPosition;
	private Quaternion _startingRotation;

	private bool _canThrowBengal = true;
	private bool _canShoot = true;

	private Animator _animator;
	/// <summary>
	/// Hashed once so that SetFloat avoids a string lookup every frame.
	/// </summary>
	private int _speedParam = Animator.StringToHash("Speed");
	private float _currentSpeed;

	private Renderer[] _renderers;

	private bool _inputsEnabled = true;

	private void Start ()
	{
		_thisRigidbody = GetComponent<Rigidbody> ();
		_setupLocalPlayer = GetComponent<SetupLocalPlayer> ();
		_renderers = GetComponentsInChildren<Renderer> ();

		_animator = GetComponentInChildren<Animator> ();

		_startingPosition = _thisRigidbody.position;
		_startingRotation = _thisRigidbody.rotation;

		// Only the locally owned copy takes control of the shared camera.
		if (_setupLocalPlayer.isLocalPlayer) {
			CameraController.Instance.PlayerToFollow = transform;
		}

		if (ScoreManager.Instance != null) {
			ScoreManager.Instance.ResetHits ();
		}
			
		// Decides which score label counts as this side's, based on whether this instance is the
		// server.
		ScoreController.Instance.CheckSwitchValues (isServer);
	}

	private void Update ()
	{
		UpdateMove ();
		UpdateRotation ();

		CheckShoot ();

		UpdateAnimation ();
	}

	void UpdateAnimation()
	{
		_animator.SetFloat (_speedParam, _currentSpeed);
	}

	void CheckShoot()
	{
		if (!_inputsEnabled)
			return;
		
		if (Input.GetButtonDown ("Fire1") && _canThrowBengal) {
			CmdFireBengal ();
			// The cooldown flag is cleared locally, so the button is ignored until the coroutine
			// restores it after timeBetweenBengals.
			StartCoroutine (UpdateCanThrowBengal ());
		}

		if (Input.GetButtonDown ("Jump") && _canShoot) {
			CmdFireShoot ();
			StartCoroutine (UpdateCanShoot ());
		}
	}

	[Command]
	void CmdFireShoot ()
	{
		for (int i = 0; i < countShoots; i++) {
			// Spreads the shots evenly around forward. With 5 shots at 20 degrees, i=0 gives
			// 0-40=-40, so the angles are -40, -20, 0, 20 and 40.
			float ang = i * angBetweenShots - (countShoots - 1) * 0.5f * angBetweenShots;
			Vector3 dir = Quaternion.Euler (0f, ang, 0f) * transform.forward;

			GameObject shot = Instantiate (shotInstantiate, shootingPoint.position + dir * distanceStartShoots, Quaternion.FromToRotation (Vector3.forward, dir));
			NetworkServer.Spawn (shot);
		}
	}

	[Command]
	void CmdFireBengal ()
	{
		Vector3 dir = transform.forward;

		GameObject bengal = Instantiate (bengalInstantiate, shootingPoint.position + dir * distanceStartShoots, Quaternion.FromToRotation (Vector3.forward, dir));
		NetworkServer.Spawn(bengal);
	}


	[Command]
	void CmdSmoke ()
	{
		GameObject smoke = Instantiate (smokeInstantiate, transform.position, transform.rotation);	
		NetworkServer.Spawn(smoke);
		Destroy (smoke, 2f);
	}

	[Command]
	void CmdDieSound ()
	{
		GameObject dieSound = Instantiate (dieSoundInstantiate, transform.position, transform.rotation);	
		NetworkServer.Spawn(dieSound);
	}

	IEnumerator UpdateCanThrowBengal ()
	{
		_canThrowBengal = false;

		yield return new WaitForSeconds (timeBetweenBengals);

		_canThrowBengal = true;
	}

	IEnumerator UpdateCanShoot ()
	{
		_canShoot = false;

		yield return new WaitForSeconds (timeBetweenShots);

		_canShoot = true;
	}

	private void UpdateRotation ()
	{
		Vector3 velocity = new Vector3 (_thisRigidbody.velocity.x, 0f, _thisRigidbody.velocity.z);

		// Below a horizontal speed of about 0.32 the current facing is kept, which also avoids
		// calling LookRotation on a near-zero vector.
		if (velocity.sqrMagnitude < 0.1f)
			return;
		
		Quaternion newRotation = Quaternion.LookRotation (velocity);
		_thisRigidbody.rotation = Quaternion.Slerp (_thisRigidbody.rotation, newRotation, speedRot * Time.deltaTime);
	}

	private void UpdateMove ()
	{
		if (!_inputsEnabled) {
			// While the player respawns, all velocity is zeroed, including y.
			_thisRigidbody.velocity = Vector3.zero;
			return;
		}
		
		float moveHor = Input.GetAxis ("Horizontal");
		float moveVert = Input.GetAxis ("Vertical");

		// This is the squared input length before clamping, so a full diagonal reports 2 to the
		// animator while a straight input reports 1.
		_currentSpeed = moveHor * moveHor + moveVert * moveVert;

		Vector3 newVelocity = new Vector3 (moveHor, 0f, moveVert);

		// Clamps diagonal input to length 1, so (1,1) becomes about (0.71,0.71) and diagonal
		// movement is no faster.
		if (newVelocity.sqrMagnitude > 1f) {
			newVelocity.Normalize ();
		}

		// Vertical velocity is carried over so that gravity keeps acting.
		_thisRigidbody.velocity = newVelocity * speedMove + new Vector3 (0f, _thisRigidbody.velocity.y, 0f);
	}

	public void Hit()
	{
		print ("Hit");

		// The host's own player counts as 2 and every other player as 1, which matches the index
		// PlayerHit expects.
		ScoreManager.Instance.PlayerHit (isServer && isLocalPlayer ? 2 : 1);

		StartCoroutine (Restart ());
	}

	IEnumerator Restart()
	{
		_inputsEnabled = false;

		EnableDisableRenderers (false);

		CmdSmoke ();
		CmdDieSound ();

		// Inputs and renderers stay off for one second before the player reappears at its start
		// pose.
		yield return new WaitForSeconds (1f);

		_inputsEnabled = true;

		EnableDisableRenderers (true);

		_thisRigidbody.position = _startingPosition;
		_thisRigidbody.rotation = _startingRotation;
	}

	private void EnableDisableRenderers(bool enable)
	{
		foreach (Renderer r in _renderers) {
			r.enabled = enable;
		}
	}

	private void OnDisable ()
	{
		// Also runs when SetupLocalPlayer disables this component on non-local copies, switching
		// off their child lights.
		Light[] garrafas = GetComponentsInChildren<Light> ();

		foreach (Light g in garrafas) {
			g.enabled = false;
		}
	}
}
