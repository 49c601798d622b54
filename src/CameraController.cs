/*
 * Follows a target from a fixed offset. Assigning PlayerToFollow snaps the camera to the target at
 * once; after that, each Update eases x and z with SmoothDamp while y jumps straight to the target
 * height. Awake sets the static Instance so that players can register themselves.
 */
using UnityEngine;


public class CameraController : MonoBehaviour
{
	public static CameraController Instance
	{
		get;
		set;
	}

	private Transform _playerToFollow;
	public Transform PlayerToFollow
	{
		get
		{
			return _playerToFollow;
		}

		set
		{
			_playerToFollow = value;
			UpdatePosition ();
		}
	}

	public Vector3 offsetPlayer;
	public float smoothTime = 0.3f;

	private Transform _thisTransform;
	/// <summary>
	/// SmoothDamp keeps its velocity state here, one value for each eased axis.
	/// </summary>
	private float curVelPosX, curVelPosZ;

	private void Awake ()
	{
		Instance = this;
		_thisTransform = transform;
	}

	private void UpdatePosition ()
	{
		_thisTransform.position = _playerToFollow.position + offsetPlayer;
	}

	private void Update ()
	{
		if (_playerToFollow == null)
			return;
		
		Vector3 newPos = _playerToFollow.position + offsetPlayer;

		float newPosX = Mathf.SmoothDamp (_thisTransform.position.x, newPos.x, ref curVelPosX, smoothTime);
		float newPosZ = Mathf.SmoothDamp (_thisTransform.position.z, newPos.z, ref curVelPosZ, smoothTime);
	
		Vector3 smoothedPosition = new Vector3 (newPosX, newPos.y, newPosZ);

		_thisTransform.position = smoothedPosition;
	}
}
