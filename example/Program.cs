using System;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start, the host's part: it loads the menu and runs the player loop at about 30 frames a
/// second, taking one key a frame. The arrows and P are the game's keys, a button's letter clicks
/// it, and the screen is printed again whenever it changes.
/// </summary>
public static class Program {

	public static void Main () {
		Scenes.Register ();
		Player.Load ("GameOver");
		string last = null;
		while (Player.running) {
			if (!Console.IsInputRedirected && Console.KeyAvailable) {
				Press (Console.ReadKey (true));
			}
			Player.Frame (1 / 30f);
			string screen = Screen ();
			if (screen != last) {
				Console.Write (last = screen);
			}
			Thread.Sleep (33);
		}
	}

	private static void Press (ConsoleKeyInfo key) {
		switch (key.Key) {
			case ConsoleKey.LeftArrow: Player.keys.Add (KeyCode.LeftArrow); break;
			case ConsoleKey.RightArrow: Player.keys.Add (KeyCode.RightArrow); break;
			case ConsoleKey.UpArrow: Player.keys.Add (KeyCode.UpArrow); break;
			case ConsoleKey.DownArrow: Player.keys.Add (KeyCode.DownArrow); break;
			case ConsoleKey.P: Player.keys.Add (KeyCode.P); break;
			default: Click (char.ToLower (key.KeyChar)); break;
		}
	}

	// clicks the button of that letter, if it shows
	public static void Click (char letter) {
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button> ()) {
			if (Shows (button) && button.gameObject.name.StartsWith ("[" + letter + "]")) {
				button.onClick.Invoke ();
				return;
			}
		}
	}

	private static bool Shows (Behaviour behaviour) {
		for (Transform t = behaviour.transform; t != null; t = t.parent) {
			Canvas canvas = t.GetComponent<Canvas> ();
			if (canvas != null && !canvas.enabled) {
				return false;
			}
		}
		return behaviour.enabled;
	}

	// The field from x = -7, where the preview stands, to the border at x = 10, and from the rows
	// above the grid, where pieces spawn, down to row 0; then the texts and buttons that show.
	public static string Screen () {
		bool field = UnityEngine.Object.FindObjectOfType<Game> () != null;
		char[,] cells = new char[18, Game.gridHeight + 3];
		foreach (destroyMino mino in UnityEngine.Object.FindObjectsOfType<destroyMino> ()) {
			Put (cells, mino.transform.position, '#');
		}
		foreach (DestroyObjectOverTime effect in UnityEngine.Object.FindObjectsOfType<DestroyObjectOverTime> ()) {
			Put (cells, effect.transform.position, '*');
		}
		StringBuilder screen = new StringBuilder ("\n");
		for (int y = cells.GetLength (1) - 1; y >= 0; y--) {
			for (int x = 0; x < 18; x++) {
				bool border = field && y < Game.gridHeight && (x == 6 || x == 17);
				screen.Append (border ? '|' : cells[x, y] == '\0' ? ' ' : cells[x, y]);
			}
			screen.Append ('\n');
		}
		screen.Append (field ? "      +----------+\n" : "");
		foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text> ()) {
			if (Shows (text)) {
				screen.Append (text.gameObject.name + ": " + text.text + "\n");
			}
		}
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button> ()) {
			if (Shows (button)) {
				screen.Append (button.gameObject.name + "  ");
			}
		}
		return screen.Append ("\n").ToString ();
	}

	private static void Put (char[,] cells, Vector3 position, char c) {
		int x = (int)Math.Floor (position.x + 0.5f) + 7;
		int y = (int)Math.Floor (position.y + 0.5f);
		if (x >= 0 && x < cells.GetLength (0) && y >= 0 && y < cells.GetLength (1)) {
			cells[x, y] = c;
		}
	}
}
