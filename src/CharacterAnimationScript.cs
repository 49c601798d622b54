/*
 * Each public Step method plays its own footstep AudioSource.
 */
using UnityEngine;


public class CharacterAnimationScript : MonoBehaviour
{
	public AudioSource stepSource;
	public AudioSource stepSource2;


	public void Step ()
	{
		stepSource.Play ();
	}

	public void Step2 ()
	{
		stepSource2.Play ();
	}
}
