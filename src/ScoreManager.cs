/*
 * Hit counters that are changed only on the server and synced to clients: ResetHits and PlayerHit
 * return early off the server. The SyncVar hooks forward each new value to ScoreController's
 * labels. Start sets the static Instance.
 */
using UnityEngine;
using UnityEngine.Networking;


public class ScoreManager : NetworkBehaviour
{
	public static ScoreManager Instance
	{
		get;
		set;
	}

	[SyncVar (hook = "UpdatePlayer1")]
	public int hitPlayer1;
	[SyncVar (hook = "UpdatePlayer2")]
	public int hitPlayer2;

	private void Start ()
	{
		Instance = this;
	}

	public void ResetHits()
	{
		if (!isServer)
			return;
		
		hitPlayer1 = 0;
		hitPlayer2 = 0;
	}

	public void PlayerHit(int playerHit)
	{
		print ("LLego");
		if (!isServer)
			return;

		print (playerHit);

		// Any value other than 1 counts toward player 2.
		if (playerHit == 1) {
			hitPlayer1 = hitPlayer1 + 1;		
			print ("Hit 1");
		} else {
			hitPlayer2 = hitPlayer2 + 1;	
			print ("Hit 2");
		}
	}

	void UpdatePlayer1(int score)
	{
		ScoreController.Instance.UpdatePlayer1 (score);
	}

	void UpdatePlayer2(int score)
	{
		ScoreController.Instance.UpdatePlayer2 (score);
	}
}
