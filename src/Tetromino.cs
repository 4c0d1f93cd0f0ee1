using UnityEngine;

public class Tetromino : MonoBehaviour {

	// turned off on the Square, which looks the same after a turn
	public bool allowRotation = true;

	private float m_fallCount;
	private Game m_game;

	// Use this for initialization
	void Start () {
		m_game = FindObjectOfType<Game> ();
	}
	
	// Update is called once per frame
	void Update () {
		if (Game.isPaused) {
			return;
		}

		if (Input.GetKeyDown (KeyCode.LeftArrow)) {
			Move (new Vector3 (-1, 0, 0), 0);
		} else if (Input.GetKeyDown (KeyCode.RightArrow)) {
			Move (new Vector3 (1, 0, 0), 0);
		} else if (Input.GetKeyDown (KeyCode.UpArrow) && allowRotation) {
			Move (new Vector3 (0, 0, 0), 90);
		}

		// falls one row every fallSpeed seconds, or at once on Down
		m_fallCount += Time.deltaTime;
		if (Input.GetKeyDown (KeyCode.DownArrow) || m_fallCount >= m_game.fallSpeed) {
			m_fallCount = 0;
			if (!Move (new Vector3 (0, -1, 0), 0)) {
				Land ();
			}
		}
	}

	// the move stands only if every mino ends inside the grid on a free cell
	private bool Move (Vector3 offset, float angle) {
		transform.position += offset;
		transform.Rotate (0, 0, angle);
		if (IsValidPosition ()) {
			m_game.UpdateGrid (this);
			return true;
		}
		transform.position -= offset;
		transform.Rotate (0, 0, -angle);
		return false;
	}

	private bool IsValidPosition () {
		foreach (Transform mino in transform) {
			Vector2 pos = m_game.Round (mino.position);
			if (!m_game.CheckIsInsideGrid (pos)) {
				return false;
			}
			Transform cell = m_game.GetTransformAtGridPosition (pos);
			if (cell != null && cell.parent != transform) {
				return false;
			}
		}
		return true;
	}

	private void Land () {
		m_game.DeleteRow ();
		if (m_game.CheckIsAboveGrid (this)) {
			m_game.GameOver ();
		} else {
			enabled = false;
			m_game.SpawnNextTetromino ();
		}
	}
}
