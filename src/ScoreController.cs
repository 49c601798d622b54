/*
 * Holds the two score labels and maps them to MyScore and EnemyScore. CheckSwitchValues swaps
 * them, so a non-server instance writes its own score into the second label.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;


public class ScoreController : MonoBehaviour
{
	public Text player1Txt;
	public Text player2Txt;

	public static ScoreController Instance
	{
		get;
		set;
	}

	public Text MyScore
	{
		get;
		set;
	}

	public Text EnemyScore
	{
		get;
		set;
	}

	private void Awake ()
	{
		Instance = this;

		MyScore = player1Txt;
		EnemyScore = player2Txt;
	}

	public void CheckSwitchValues(bool isServer)
	{
		print (isServer);

		if (isServer) {
			MyScore = player1Txt;
			EnemyScore = player2Txt;
		} else {
			MyScore = player2Txt;
			EnemyScore = player1Txt;
		}
	}

	public void UpdatePlayer1(int score)
	{
		// Writes to whichever label MyScore currently points at.
		MyScore.text = score.ToString ();
	}

	public void UpdatePlayer2(int score)
	{
		EnemyScore.text = score.ToString ();
	}
}
