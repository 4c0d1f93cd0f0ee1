/*
 * Builds in code the prefabs and both scenes that Program and the tests load. Register must run
 * before Player.Load: it makes one sound effect prefab and seven piece prefabs, stores the pieces
 * in Resources.prefabs, and maps each scene name in Player.scenes to a builder. A builder runs
 * each time its scene loads, after Player.Load has killed the old scene's objects. Menu and Level
 * wire their buttons straight to methods of the game's scripts, and each button's name starts with
 * its letter in brackets, which Program.Click matches.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs and the two scenes, assembled in code in their plainest form, as the editor would
/// have saved them. Art is left blank. A button's letter stands in its name.
/// </summary>
public static class Scenes {

	// the cells of each piece about its origin, x and y in turn
	private static readonly string[] m_names = { "T", "Long", "Square", "J", "L", "S", "Z" };
	/// <summary>
	/// Each row holds four (x, y) pairs in the order of m_names; the T, for example, is (-1,0),
	/// (0,0), (1,0) with (0,1) above the middle, and the Square fills (0,0) to (1,1).
	/// </summary>
	private static readonly int[][] m_cells = {
		new int[] { -1, 0, 0, 0, 1, 0, 0, 1 },
		new int[] { -1, 0, 0, 0, 1, 0, 2, 0 },
		new int[] { 0, 0, 1, 0, 0, 1, 1, 1 },
		new int[] { -1, 1, -1, 0, 0, 0, 1, 0 },
		new int[] { 1, 1, -1, 0, 0, 0, 1, 0 },
		new int[] { -1, 0, 0, 0, 0, 1, 1, 1 },
		new int[] { -1, 1, 0, 1, 0, 0, 1, 0 },
	};

	public static void Register () {
		GameObject effect = new GameObject ("Effect");
		effect.AddComponent<AudioSource> ();
		DestroyObjectOverTime timer = effect.AddComponent<DestroyObjectOverTime> ();
		timer.TimeToDie = 0.5f;
		timer.m_soundEffect = true;
		timer.m_soundEffectOffset = 0.1f;
		// Taken out of the scene, the effect becomes an asset that every mino keeps as
		// m_destroyEffect.
		Player.MakePrefab (effect);

		for (int i = 0; i < m_names.Length; i++) {
			GameObject piece = new GameObject ("Tetromino_" + m_names[i]);
			// Only the Square is kept from turning.
			piece.AddComponent<Tetromino> ().allowRotation = m_names[i] != "Square";
			// c steps by two, so each piece gets four minos, placed relative to the piece's
			// origin.
			for (int c = 0; c < 8; c += 2) {
				AddMino (effect, piece.transform, m_cells[i][c], m_cells[i][c + 1]);
			}
			// Assigning through the indexer, unlike Add, lets Register run again, as each test
			// does, and replace the entries.
			Resources.prefabs["Prefabs/Tetromino_" + m_names[i]] = Player.MakePrefab (piece);
		}

		// The lambda captures effect so that the menu's minos share the same prefab, while Level
		// needs no argument.
		Player.scenes["GameOver"] = () => Menu (effect);
		Player.scenes["Level"] = Level;
	}

	private static void Menu (GameObject effect) {
		MenuSystem menu = new GameObject ("Menu").AddComponent<MenuSystem> ();
		// Fourteen minos in two rows of seven with no parent: i = 0 to 6 stand at x = 1 to 7, y =
		// 20, and i = 7 to 13 at x = 1 to 7, y = 19.
		menu.m_mino = new destroyMino[14];
		for (int i = 0; i < menu.m_mino.Length; i++) {
			menu.m_mino[i] = AddMino (effect, null, 1 + i % 7, 20 - i / 7);
		}
		Canvas canvas = new GameObject ("Canvas").AddComponent<Canvas> ();
		AddButton (canvas, "[n] Play", menu.PlayAgain);
		AddButton (canvas, "[q] Quit", menu.quit);
		AddButton (canvas, "[l] Rating", menu.buttonRatingClick);
		// The menu also carries the Google Play and AdMob objects, which start with the scene.
		AddServices ();
	}

	private static void Level () {
		GameObject main = new GameObject ("Game");
		main.AddComponent<AudioSource> ();
		Game game = main.AddComponent<Game> ();
		// Named clips make each sound show up by name when it is logged.
		game.m_clearOneRow = new AudioClip { name = "clear one row" };
		game.m_clear4Row = new AudioClip { name = "clear four rows" };
		game.m_blackAlpha = new GameObject ("Overlay").AddComponent<SpriteRenderer> ();

		game.m_hud_canvas = new GameObject ("HUD").AddComponent<Canvas> ();
		game.hud_score = AddText (game.m_hud_canvas, "Score");
		game.hud_level = AddText (game.m_hud_canvas, "Level");
		game.hud_lines = AddText (game.m_hud_canvas, "Lines");
		game.m_gameTexts = new Text[] { game.hud_score, game.hud_level, game.hud_lines };
		game.m_gameButtons = new GameObject[] { AddButton (game.m_hud_canvas, "[s] Pause", game.PauseClick).gameObject };

		game.m_menuCanvas = new GameObject ("Menu").AddComponent<Canvas> ();
		// The menu canvas starts off, so Program.Shows hides its texts and buttons until it is
		// enabled.
		game.m_menuCanvas.enabled = false;
		game.m_menuTitleText = AddText (game.m_menuCanvas, "Title");
		game.m_menuPausedScore = AddText (game.m_menuCanvas, "Score");
		game.m_buttonResume = AddButton (game.m_menuCanvas, "[r] Resume", game.PauseClick);
		game.m_buttonRestart = AddButton (game.m_menuCanvas, "[n] Restart", game.RestartGame);
		// Two listeners run in the order they were added: first the ad on a new AdMob object, then
		// game.MainMenu.
		AddButton (game.m_menuCanvas, "[m] Main menu", AddServices ().ShowImmed).onClick.AddListener (game.MainMenu);
		game.m_buttonLeaderTop = AddButton (game.m_menuCanvas, "[l] Leaderboard", game.leaderButton);
		AddButton (game.m_menuCanvas, "[a] Achievements", game.achivButton);
	}

	/// <summary>
	/// Both objects are made fresh on each call, and only the AdMob component is returned.
	/// </summary>
	private static googleAdmob AddServices () {
		new GameObject ("Google Play").AddComponent<googlePlayServicesComponent> ();
		return new GameObject ("AdMob").AddComponent<googleAdmob> ();
	}

	/// <summary>
	/// With a null parent, localPosition is the world position; under a piece, it is relative to
	/// the piece.
	/// </summary>
	private static destroyMino AddMino (GameObject effect, Transform parent, float x, float y) {
		GameObject mino = new GameObject ("Mino");
		mino.transform.parent = parent;
		mino.transform.localPosition = new Vector2 (x, y);
		mino.AddComponent<SpriteRenderer> ();
		destroyMino destroy = mino.AddComponent<destroyMino> ();
		destroy.m_destroyEffect = effect;
		return destroy;
	}

	private static Text AddText (Canvas canvas, string name) {
		GameObject text = new GameObject (name);
		text.transform.parent = canvas.transform;
		return text.AddComponent<Text> ();
	}

	/// <summary>
	/// The Button is returned so that callers can keep it or add further listeners.
	/// </summary>
	private static Button AddButton (Canvas canvas, string name, System.Action call) {
		GameObject button = new GameObject (name);
		button.transform.parent = canvas.transform;
		Button click = button.AddComponent<Button> ();
		click.onClick.AddListener (call);
		return click;
	}
}
