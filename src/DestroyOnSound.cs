/*
 * Destroys its object once its AudioSource clip's length has elapsed.
 */
using UnityEngine;


public class DestroyOnSound : MonoBehaviour
{
	private void Awake ()
	{
		AudioSource source = GetComponent<AudioSource> ();

		Destroy (gameObject, source.clip.length);
	}
}
