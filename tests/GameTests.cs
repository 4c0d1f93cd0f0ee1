/*
 * Drives the game through the stub Player. The constructor registers the prefabs, loads Level and
 * runs one frame; each test then presses keys frame by frame, writes minos straight into
 * Game.grid, and checks positions, HUD texts, the Social lists and console output. Player,
 * Game.grid, Social and Time.timeScale are static and shared between tests, so the assembly
 * attribute turns off parallel runs, and each Player.Load removes the previous test's objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test runs the scenes as the start assembles them, frame by frame.
public class GameTests {

	private Game m_game;

	public GameTests () {
		Scenes.Register ();
		Player.Load ("Level");
		// This first frame runs Start on the scene's behaviours, after which the tests expect an
		// active piece and a preview.
		Frame ();
		m_game = Object.FindObjectOfType<Game> ();
	}

	private static void Frame (params KeyCode[] keys) {
		// Player.Frame clears the keys at its end, so a press counts for one frame only.
		Player.keys.UnionWith (keys);
		Player.Frame (0.02f);
	}

	private static string Output (System.Action action) {
		// Console.Out is swapped for a StringWriter to catch the ad, leaderboard and achievement
		// lines; Debug.Log writes to standard error, so this does not catch it.
		TextWriter console = System.Console.Out;
		StringWriter output = new StringWriter ();
		System.Console.SetOut (output);
		action ();
		System.Console.SetOut (console);
		return output.ToString ();
	}

	private static Tetromino Active () {
		// The preview is disabled, so the enabled piece is the one falling; First throws if there
		// is none.
		return Object.FindObjectsOfType<Tetromino> ().First (t => t.enabled);
	}

	private static Vector2[] Cells (Tetromino piece) {
		return piece.transform.Cast<Transform> ().Select (m => (Vector2)(m.position - piece.transform.position)).ToArray ();
	}

	private static float Bottom (Tetromino piece) {
		// Positions pass through the sine and cosine of the turn, so they are rounded before
		// comparing.
		return piece.transform.Cast<Transform> ().Min (m => Mathf.Round (m.position.y));
	}

	// landed minos in row y from column `from` to 9
	private static void FillRow (int y, int from) {
		GameObject prefab = (GameObject)Resources.Load ("Prefabs/Tetromino_T", typeof (GameObject));
		GameObject mino = prefab.transform.Cast<Transform> ().First ().gameObject;
		for (int x = from; x < Game.gridWidth; x++) {
			// The copies have no parent, so Tetromino.IsValidPosition treats them as cells held by
			// another piece.
			Game.grid[x, y] = ((GameObject)Object.Instantiate (mino, new Vector2 (x, y), Quaternion.identity)).transform;
		}
	}

	private static void Drop () {
		Tetromino piece = Active ();
		// Down moves one row per press, and the loop stops once the piece lands and disables
		// itself; the last frame lets the destroys and the next piece run.
		for (int i = 0; i < 40 && piece.enabled; i++) {
			Frame (KeyCode.DownArrow);
		}
		Frame ();
	}

	private static void ClearFourRows () {
		// Each call clears four rows at one landing, which the score test expects to give 1200
		// points: 3600 after three calls.
		for (int y = 0; y < 4; y++) {
			FillRow (y, 0);
		}
		Drop ();
	}

	private static void EndGame () {
		for (int y = 0; y < Game.gridHeight; y++) {
			// Column 0 stays open, so no row clears and the piece lands above the grid, which ends
			// the game.
			FillRow (y, 1);
		}
		Frame (KeyCode.DownArrow);
		Frame ();
	}

	[Fact]
	public void PieceFallsMovesTurnsAndStopsAtWallsFloorAndMinos () {
		Tetromino piece = Active ();
		Vector3 start = piece.transform.position;
		// 1.01 s is past the starting fall interval, so one frame drops the piece by exactly one
		// row.
		Player.Frame (1.01f);
		Assert.Equal (start.y - 1, piece.transform.position.y);

		Vector2[] cells = Cells (piece);
		Frame (KeyCode.UpArrow);
		// A 90° turn maps each offset (x, y) to (-y, x); for example, the T's top mino moves from
		// (0,1) to (-1,0).
		Vector2[] turned = piece.allowRotation ? cells.Select (c => new Vector2 (-c.y, c.x)).ToArray () : cells;
		Assert.Equal (turned.Select (Round), Cells (piece).Select (Round));

		// gridWidth presses reach the left wall from any start, and the presses after that fail
		// and leave the piece in place.
		for (int i = 0; i < Game.gridWidth; i++) {
			Frame (KeyCode.LeftArrow);
		}
		Assert.Equal (0, piece.transform.Cast<Transform> ().Min (m => Mathf.Round (m.position.x)));
		Drop ();
		Assert.False (piece.enabled);
		Assert.Equal (0, Bottom (piece));

		// With row 5 filled from column 1, the next piece stops on it with its lowest mino in row
		// 6.
		FillRow (5, 1);
		Tetromino next = Active ();
		Drop ();
		Assert.Equal (6, Bottom (next));
	}

	private static string Round (Vector2 v) {
		return (int)Mathf.Round (v.x) + "," + (int)Mathf.Round (v.y);
	}

	[Fact]
	public void LandingClearsFullRowsAndTheNextPieceComes () {
		Tetromino preview = Object.FindObjectsOfType<Tetromino> ().Single (t => !t.enabled);
		// Row 0 is full and clears; row 2, full except column 0, drops to row 1, as the grid check
		// shows.
		FillRow (0, 0);
		FillRow (2, 1);
		Drop ();
		Assert.Equal (Game.gridWidth, Object.FindObjectsOfType<DestroyObjectOverTime> ().Length);
		Assert.True (Game.grid[0, 1] == null && Game.grid[1, 1] != null && Game.grid[1, 2] == null);
		Assert.True (preview.enabled);
		Assert.Equal (new Vector3 (5, 28, 0), preview.transform.position);
	}

	[Fact]
	public void ClearedRowsRaiseScoreLinesLevelAndSpeed () {
		for (int i = 0; i < 3; i++) {
			ClearFourRows ();
		}
		Frame ();
		Assert.Equal (new[] { "3600", "1", "12" }, new[] { m_game.hud_score.text, m_game.hud_level.text, m_game.hud_lines.text });
		Assert.Equal (1 - 0.1f / 3, m_game.fallSpeed, 4);
	}

	[Fact]
	public void ScoresOf1000And2000UnlockTheirAchievementsOnce () {
		Social.achievements.Clear ();
		ClearFourRows ();
		ClearFourRows ();
		// The first clear gives 1200 points, passing 1000; the second gives 2400, passing 2000;
		// each achievement is reported once.
		Assert.Equal (new[] { "ACHIEVEMENT_ID_1 100", "ACHIEVEMENT_ID_2 100" }, Social.achievements);
		Frame (KeyCode.P);
		Assert.Contains ("ACHIEVEMENT_ID_2 100", Output (() => Program.Click ('a')));
	}

	[Fact]
	public void PAndThePauseButtonPauseAndResume () {
		Frame (KeyCode.P);
		Assert.Equal ("GAME PAUSED", m_game.m_menuTitleText.text);
		Assert.True (m_game.m_menuCanvas.enabled && m_game.m_buttonResume.gameObject.activeInHierarchy);
		Assert.False (m_game.m_gameButtons[0].activeInHierarchy || m_game.hud_score.enabled);
		Vector3 position = Active ().transform.position;
		// While paused, Tetromino.Update returns at once, so neither time nor Down moves the
		// piece.
		Player.Frame (5);
		Frame (KeyCode.DownArrow);
		Assert.Equal (position, Active ().transform.position);
		Frame (KeyCode.P);
		Assert.Equal (1, Time.timeScale);
		Assert.False (m_game.m_menuCanvas.enabled);

		// Click only finds buttons that show, so [s] works on the HUD and [r] only once the menu
		// canvas is on.
		Program.Click ('s');
		Frame ();
		Assert.Equal (0, Time.timeScale);
		Program.Click ('r');
		Frame ();
		Assert.Equal (1, Time.timeScale);
	}

	[Fact]
	public void APieceLandingAboveTheGridEndsTheGame () {
		Social.scores.Clear ();
		EndGame ();
		Assert.Equal ("GAME OVER", m_game.m_menuTitleText.text);
		Assert.True (m_game.m_buttonRestart.gameObject.activeInHierarchy && m_game.m_buttonLeaderTop.gameObject.activeInHierarchy);
		Assert.False (m_game.m_buttonResume.gameObject.activeInHierarchy);
		// Game over reports the final score, 0 here because no row was cleared.
		Assert.Equal (new[] { "LEADERBOARD_ID 0" }, Social.scores);
		Assert.Contains ("LEADERBOARD_ID 0", Output (() => Program.Click ('l')));
	}

	[Fact]
	public void RestartStartsANewGameOnAnEmptyGrid () {
		EndGame ();
		// Restart loads a new scene at the end of a frame; the second frame starts the new Game.
		Program.Click ('n');
		Frame ();
		Frame ();
		Assert.NotSame (m_game, Object.FindObjectOfType<Game> ());
		Assert.Equal (1, Time.timeScale);
		Assert.True (Game.grid.Cast<Transform> ().All (cell => cell == null));
	}

	[Fact]
	public void MainMenuShowsTheGameOverAdAndLoadsTheMenu () {
		EndGame ();
		Assert.Contains ("Ad interstitial ca-app-pub-0000000000000000/0000000000", Output (() => Program.Click ('m')));
		Frame ();
		Assert.NotNull (Object.FindObjectOfType<MenuSystem> ());
	}

	[Fact]
	public void MenuPlayRemovesTheMinosThenLoadsTheLevel () {
		Player.Load ("GameOver");
		Assert.Contains ("Ad banner ca-app-pub-0000000000000000/0000000000 at the Bottom", Output (() => Frame ()));
		Assert.StartsWith ("Leaderboard: ", Output (() => Program.Click ('l')));
		Program.Click ('q');
		Assert.False (Player.running);
		Player.running = true;
		// With one mino destroyed first, 13 remain, and the counts must fall one at a time from 13
		// to 4 before the menu goes.
		Object.Destroy (Object.FindObjectOfType<MenuSystem> ().m_mino[3].gameObject);
		Frame ();

		Program.Click ('n');
		List<int> minos = new List<int> ();
		for (int i = 0; i < 100 && Object.FindObjectOfType<MenuSystem> () != null; i++) {
			minos.Add (Object.FindObjectsOfType<destroyMino> ().Length);
			Frame ();
		}
		Assert.Equal (Enumerable.Range (4, 10).Reverse (), minos.Distinct ());
		Assert.NotNull (Object.FindObjectOfType<Game> ());
	}

	[Fact]
	public void TheScreenShowsThePiecesTheFieldAndTheHud () {
		string screen = Program.Screen ();
		// The active piece and the preview give four minos each, so eight '#'.
		Assert.Equal (8, screen.Count (c => c == '#'));
		Assert.Contains ("+----------+\nScore: 0\nLevel: 0\nLines: 0\n[s] Pause", screen);
	}

	[Fact]
	public void AnEffectPlaysItsSoundAfterItsOffsetThenDies () {
		Object.FindObjectOfType<destroyMino> ().Destroy_Mino ();
		Frame ();
		AudioSource sound = Object.FindObjectOfType<DestroyObjectOverTime> ().GetComponent<AudioSource> ();
		// 0.09 s is before the 0.1 s sound offset and 0.27 s is past it; after two more seconds
		// the effect is gone, and its destroyed AudioSource compares equal to null.
		Player.Frame (0.09f);
		Assert.False (sound.isPlaying);
		Player.Frame (0.09f);
		Player.Frame (0.09f);
		Assert.True (sound.isPlaying);
		Player.Frame (1);
		Player.Frame (1);
		Assert.True (sound == null);
	}
}
