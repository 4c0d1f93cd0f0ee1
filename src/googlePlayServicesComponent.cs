/*
 * Wraps Unity's Social API: Start signs the local user in, and the other methods tell whether that
 * worked, show the leaderboard and report a score to one board.
 */
using UnityEngine;

public class googlePlayServicesComponent : MonoBehaviour {

	private const string leaderbord = "LEADERBOARD_ID";

	// Use this for initialization
	void Start () {
		Social.localUser.Authenticate ((bool success) => {
			Debug.Log ("Authenticate " + success);
		});
	}

	public bool isAutorisation () {
		return Social.localUser.authenticated;
	}

	public void leaderButton () {
		Social.ShowLeaderboardUI ();
	}

	public void AddNewRecord (int score) {
		Social.ReportScore (score, leaderbord, (bool success) => {
			Debug.Log ("ReportScore " + success);
		});
	}
}
