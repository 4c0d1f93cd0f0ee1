/*
 * Runs a falling-block puzzle round: it owns a static grid of placed block transforms, clears full
 * rows, keeps score, level and fall speed, and drives the pause and game-over menu. Pieces call
 * UpdateGrid, DeleteRow, CheckIsInsideGrid and GetTransformAtGridPosition while they move, and
 * call SpawnNextTetromino and GameOver when they land or stop. Full rows found by DeleteRow are
 * counted in numberOfRowsThisTurn, and the next Update turns that count into points, sounds and
 * achievement reports. Pausing sets Time.timeScale to zero, and Update reads the paused and
 * game-over flags each frame to set up the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class Game : MonoBehaviour {

	/// <summary>
	/// Derived each frame from the cleared line count, so a value set in the Inspector is
	/// overwritten.
	/// </summary>
	public int m_currentLevel;
	private int m_numLinesCleared;
	
	// number of rows for current turn
	// set to zero after updating score
	private int numberOfRowsThisTurn;
	
	// number of columns in the grid
	public static int gridWidth = 10;
	// number of rows in the grid
	public static int gridHeight = 28;

	/// <summary>
	/// Indexed [x, y] with y = 0 as the bottom row; a cell holds the transform of the block sitting
	/// there, or null.
	/// </summary>
	public static Transform[,] grid = new Transform[gridWidth, gridHeight];


	/// <summary>
	/// Static so other scripts can read it without a reference; Start resets it and the score
	/// because static values outlive a scene reload.
	/// </summary>
	public static bool isPaused = false;
	
	public static int m_currentScore = 0;

	//The score that the player scores for clearing one line
	public int scoreOneLine = 40;
	//The score that the player scores for clearing two lines
	public int scoreTwoLine = 100;
	//The score that the player scores for clearing three lines
	public int scoreThreeLine = 300;
	//The score that the player scores for clearing four lines
	public int scoreFourLine = 1200;
	
	public float fallSpeed = 1.0f; // in seconds

	//HUD
	public Text hud_score;
	public Text hud_level;
	public Text hud_lines;

	public Text m_menuPausedScore;
	public Text m_menuTitleText;
	

	private AudioSource m_audioSource;

	public AudioClip m_clearOneRow;
	public AudioClip m_clear4Row;

	private GameObject m_previewTetromino;
	private GameObject m_nextTetromino;
	/// <summary>
	/// Left of the grid, where the waiting piece is shown with its Tetromino script off so it does
	/// not fall.
	/// </summary>
	private Vector2 m_previewTetrominoPosition = new Vector2(-4.5f, 15f);
	private bool m_gameStarted;



	public SpriteRenderer m_blackAlpha;
	public Canvas m_menuCanvas;
	public Image m_imageMenu;
	public Canvas m_hud_canvas;
	public GameObject[] m_gameButtons;
	public Button m_buttonResume;
	public Button m_buttonRestart;
	public Button m_buttonLeaderTop;
	public Text[] m_gameTexts;

	private bool m_paused;
	private bool m_gameOver;

	//achievements
	private const string achive1 = "ACHIEVEMENT_ID_1";
	private const string achive2 = "ACHIEVEMENT_ID_2";
	private const string achive3 = "ACHIEVEMENT_ID_3";
	private const string achive4 = "ACHIEVEMENT_ID_4";
	private const string achive5 = "ACHIEVEMENT_ID_5";
	private const string leaderbord = "LEADERBOARD_ID";

	/// <summary>
	/// Each flag stops its achievement from being reported more than once per round.
	/// </summary>
	private bool m_achive1Flag;
	private bool m_achive2Flag;
	private bool m_achive3Flag;
	private bool m_achive4Flag;
	private bool m_achive5Flag;

	private googlePlayServicesComponent m_googlePlayComponent;

	public void achivButton(){
		Social.ShowAchievementsUI ();
	}
	public void leaderButton(){

		// If the component is not found yet, this click looks it up first.
		if (m_googlePlayComponent == null) {
			m_googlePlayComponent = FindObjectOfType<googlePlayServicesComponent> ();
			if (m_googlePlayComponent != null) {
				m_googlePlayComponent.leaderButton ();
			}
		} else {
			m_googlePlayComponent.leaderButton ();
		}
	}

	private void GetTheAchiv(string id){
		Social.ReportProgress (id, 100.0f, (bool success) => {
			Debug.Log ("ReportProgress " + id + " " + success);
		});
	}
	/// <summary>
	/// Posts the current score to the leaderboard ID through the Social API.
	/// </summary>
	public void AddNewRecord(){
		Social.ReportScore (m_currentScore, leaderbord, (bool success) => {
			Debug.Log ("ReportScore " + success);
		});
	}
	void Start()
	{
		m_googlePlayComponent = FindObjectOfType<googlePlayServicesComponent> ();

		m_achive1Flag = false;
		m_achive2Flag = false;
		m_achive3Flag = false;
		m_achive4Flag = false;
		m_achive5Flag = false;

		m_currentScore = 0;
		isPaused = false;
		m_gameOver = false;
		m_paused = false;
		m_audioSource = GetComponent<AudioSource> ();
		// Also serves as setup: sets time scale to 1, starts the audio and shows the in-game
		// buttons and texts.
		ResumeGame();
		SpawnNextTetromino ();
	}
	public void UpdateScore(){
		// The count is filled in by IsFullRowAt during DeleteRow and used up here on the next
		// frame. Counts other than 1 to 4 add no points, but the achievement checks and the reset
		// below still run.
		if (numberOfRowsThisTurn > 0) {
			if (numberOfRowsThisTurn == 1) {
				m_audioSource.PlayOneShot (m_clearOneRow);
				ClearedOneLine();
				
			} else if(numberOfRowsThisTurn == 2) {
				m_audioSource.PlayOneShot (m_clearOneRow);
				ClearedTwoLines();
				
			} else if(numberOfRowsThisTurn == 3) {
				m_audioSource.PlayOneShot (m_clearOneRow);
				ClearedThreeLines();
				
			} else if(numberOfRowsThisTurn == 4) {
				m_audioSource.PlayOneShot (m_clear4Row);
				ClearedFourLines();
			}

			//achive
			if (m_currentScore >= 1000 && !m_achive1Flag) {
                m_achive1Flag = true;
				GetTheAchiv(achive1);
            }
			if (m_currentScore >= 2000 && !m_achive2Flag) {
                m_achive2Flag = true;
				GetTheAchiv(achive2);
            }
			if (m_currentScore >= 3000 && !m_achive3Flag) {
                m_achive3Flag = true;
				GetTheAchiv(achive3);
            }
			if (m_currentScore >= 4000 && !m_achive4Flag) {
                m_achive4Flag = true;
				GetTheAchiv(achive4);
            }
			if (m_currentScore >= 5000 && !m_achive5Flag) {
                m_achive5Flag = true;
				GetTheAchiv(achive5);
            }

			numberOfRowsThisTurn = 0;
		}
	}

	public void UpdateUI ()
	{
		hud_score.text = m_currentScore.ToString();
		hud_level.text = m_currentLevel.ToString();
		hud_lines.text = m_numLinesCleared.ToString();
	}
	void Update () {
		if (m_googlePlayComponent == null) {
			m_googlePlayComponent = FindObjectOfType<googlePlayServicesComponent> ();
		}
		
		// update UI
		UpdateScore ();
		UpdateUI ();
		UpdateLevel ();
		UpdateSpeed ();
		
		// check user input
		CheckUserInput ();

		Debug.Log ("m_paused = " + m_paused + " gameOver = " + m_gameOver + " isPaused = " + isPaused);

		if (m_paused || m_gameOver) {

			if(m_menuTitleText != null)
			{
				if (m_paused) {
					m_menuTitleText.text = "GAME PAUSED";
					if(m_buttonResume != null){
						m_buttonResume.enabled = true;
						m_buttonResume.gameObject.SetActive (true);
					}
					if(m_buttonRestart != null){
						m_buttonRestart.gameObject.SetActive (false);
						m_buttonRestart.enabled = false;
					}
				} else if (m_gameOver) {
					// isPaused is still false on the first game-over frame, so the score report
					// and PauseGame run only once. The score is posted only if the services
					// component was already found; otherwise this frame only looks it up.
					if(!isPaused)
						{
							if (m_googlePlayComponent == null) {
								m_googlePlayComponent = FindObjectOfType<googlePlayServicesComponent> ();
							} else {
								m_googlePlayComponent.AddNewRecord (m_currentScore);
							}
						PauseGame();
					}
					m_menuTitleText.text = "GAME OVER";
					if(m_buttonResume != null){
						m_buttonResume.gameObject.SetActive (false);
						m_buttonResume.enabled = false;
					}
					if(m_buttonRestart != null){
						m_buttonRestart.gameObject.SetActive (true);
						m_buttonRestart.enabled = true;
					}
				}
				if (m_googlePlayComponent != null) {
					if (m_googlePlayComponent.isAutorisation ()) {
						m_buttonLeaderTop.gameObject.SetActive (true);
						m_buttonLeaderTop.enabled = true;
					} else {
						m_buttonLeaderTop.gameObject.SetActive (false);
						m_buttonLeaderTop.enabled = false;
					}
				} else {
						m_buttonLeaderTop.gameObject.SetActive (false);
						m_buttonLeaderTop.enabled = false;
				}
			}
			m_menuPausedScore.text = m_currentScore.ToString ();

			// Fades the overlay in by 0.05 alpha per frame until it reaches at least 0.7.
			if (m_blackAlpha.color.a < 0.7) {
				Color c = m_blackAlpha.color;
				c.a += 0.05f;
				m_blackAlpha.color = c;
			}
			if(!m_menuCanvas.enabled)
			{
				m_menuCanvas.enabled = true;
			}
		} else {
			if(m_menuCanvas.enabled)
			{
				m_menuCanvas.enabled = false;
			}
			
			if (m_blackAlpha.color.a > 0) {
				Color c = m_blackAlpha.color;
				// Subtracting a whole unit drops the overlay to zero or below in one frame, with
				// no fade out.
				c.a -= 1;
				m_blackAlpha.color = c;
			}
		}
	}
	void FixedUpdate () {

	}
	
	// this toggles the paused state of the game
	// this allows users to stop the game to do something else
	public void PauseClick ()
	{
		// if the game is not paused
		if (Time.timeScale == 1.0) {
			PauseGame();
		}
		else {
			ResumeGame();
		}
	}
	
	// check user input
	private void CheckUserInput ()
	{
		// if the user presses P
		if (Input.GetKeyUp(KeyCode.P)) {
			// if the game is not paused
			if (Time.timeScale == 1.0) {
				PauseGame();
			}
			else {
				ResumeGame();
			}
		}
	}
	
	// pause the game
	private void PauseGame () {

		Time.timeScale = 0; // 0 means game is paused
		m_audioSource.Pause ();
		// Leaving m_paused false after game over lets Update choose the "GAME OVER" menu rather
		// than the pause menu.
		if (!m_gameOver) {
			m_paused = true;
		}

		isPaused = true;
		for (int i = 0; i < m_gameButtons.Length; i++) {
				m_gameButtons[i].SetActive(false);
		}
		for (int i = 0; i < m_gameTexts.Length; i++) {
				m_gameTexts[i].enabled = false;
		}
	
	}
	
	// resume the game
	private void ResumeGame ()
	{
		m_paused = false;
		Time.timeScale = 1; // 1 means game is resumed
		m_audioSource.Play ();
		isPaused = false;
		
		for (int i = 0; i < m_gameButtons.Length; i++) {
			m_gameButtons[i].SetActive(true);
		}
		for (int i = 0; i < m_gameTexts.Length; i++) {
			m_gameTexts[i].enabled = true;
		}
	}
	
	private void UpdateLevel ()
	{
		// Integer division: 0 to 9 lines is level 0, 25 lines is level 2.
		m_currentLevel = m_numLinesCleared / 10;
	}
	
	private void UpdateSpeed ()
	{
		// Float division: level 1 gives about 0.967, level 3 gives 0.9, and level 30 gives 0.
		fallSpeed = 1.0f - ((float)m_currentLevel / 3) * 0.1f;
	}
	
	public void ClearedOneLine () {
		// Each clear adds a base score plus a per-level bonus, e.g. four lines at level 2 give
		// 1200 + 2 * 40 = 1280.
		m_currentScore += scoreOneLine + (m_currentLevel * 20);
		m_numLinesCleared++;
	}
	
	public void ClearedTwoLines () {
		m_currentScore += scoreTwoLine + (m_currentLevel * 25);
		m_numLinesCleared+= 2;
	}
	
	public void ClearedThreeLines () {
		m_currentScore += scoreThreeLine + (m_currentLevel * 30);
		m_numLinesCleared+= 3;
	}
	
	public void ClearedFourLines () {
		m_currentScore += scoreFourLine + (m_currentLevel * 40);
		m_numLinesCleared+= 4;
	}
	
	// check if a Tetromino is above the grid itself
	public bool CheckIsAboveGrid(Tetromino tetromino) {
		for (int x = 0; x < gridWidth; ++x) {
			foreach (Transform mino in tetromino.transform) {
				Vector2 pos = Round(mino.position);
				// Compares rounded block positions with the top row index (27), so any block at
				// row 28 or higher counts as above the grid.
				if (pos.y > gridHeight - 1) {
					return true;
				}
			}
		}
		return false;
	}
	
	// if the grid has a full row
	public bool IsFullRowAt(int y) {
		for (int x = 0; x < gridWidth; ++x) {
			if (grid[x,y] == null) {
				return false;
			}
		}
		// Side effect: each full row found adds to the count that UpdateScore turns into points,
		// so calling this outside DeleteRow also awards points.
		numberOfRowsThisTurn++;
		return true;
	}
	
	// delete Tetromino minos
	public void DeleteMinoAt(int y) {
		for (int x = 0; x < gridWidth; ++x) {

			// Assumes every cell in the row is filled, as it is after IsFullRowAt returns true.
			// Blocks with a destroyMino component play its effect before being removed.
			destroyMino mino = grid[x,y].gameObject.GetComponent<destroyMino>();

			if(mino != null)
			{
				mino.Destroy_Mino();
			}
			else
			{
				Destroy(grid[x,y].gameObject);
			}
			grid[x,y] = null;
		}
	}
	
	// move Tetromino mino down
	public void MoveRowDown(int y) {
		for (int x = 0; x < gridWidth; ++x) {
			if (grid[x,y] != null) {
				// Moves both the grid reference and the world position one row down; y must be at
				// least 1.
				grid[x,y-1] = grid[x,y];
				grid[x,y] = null;
				grid[x,y-1].position += new Vector3(0, -1, 0);
			}
		}
	}
	
	public void MoveAllRowsDown(int y) {
		for (int i = y; i < gridHeight; ++i) {
			MoveRowDown(i);
		}
	}
	
	public void DeleteRow() {
		for (int y = 0; y < gridHeight; ++y) {
			if (IsFullRowAt(y)) {
				DeleteMinoAt(y);
				MoveAllRowsDown(y + 1);
				// The rows above have just dropped into index y, so it is checked again. If rows 3
				// and 4 are full, row 3 is cleared, row 4 falls to 3, and the recheck clears it
				// too.
				--y;
			}
		}
	}
	
	// update the grid
	public void UpdateGrid(Tetromino tetromino) {
		for (int y = 0; y < gridHeight; ++y) {
			for (int x = 0; x < gridWidth; ++x) {
				if (grid[x,y] != null) {
					// Set to null if parent object is the current Tetromino
					if (grid[x,y].parent == tetromino.transform) {
						// Clears the cells the piece held before it moved, so only its new cells
						// are written below.
						grid[x,y] = null;
					}
				}
			}
		}
		
		foreach (Transform mino in tetromino.transform) {
			Vector2 pos = Round(mino.position);
			
			// Blocks above the top row are left out of the grid; negative or out-of-range x is not
			// checked here.
			if (pos.y < gridHeight) {
				grid[(int)pos.x, (int)pos.y] = mino;
			}
		}
	}
	
	// return inside grid if mino within borders
	public bool CheckIsInsideGrid(Vector2 pos) {
		// There is no upper bound on y, so a piece may stand above the visible grid while it
		// spawns.
		return ((int)pos.x >= 0 && (int)pos.x < gridWidth && (int)pos.y >= 0);
	}
	
	// round a Vector2 to the closest whole number
	public Vector2 Round(Vector2 pos) {
		return new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y));
	}
	
	// get the random Tetromino
	private string GetRandomTetromino () {
		// The integer upper bound is exclusive, so the result is 1 to 7, one value per prefab
		// path.
		int randomTetromino = UnityEngine.Random.Range(1, 8);
		string randomTetrominoName = "Tetromino_T";
		switch(randomTetromino)
		{		
			case 1: randomTetrominoName = "Prefabs/Tetromino_T";
				break;
			case 2: randomTetrominoName = "Prefabs/Tetromino_Long";
				break;
			case 3: randomTetrominoName = "Prefabs/Tetromino_Square";
				break;
			case 4: randomTetrominoName = "Prefabs/Tetromino_J";
				break;
			case 5: randomTetrominoName = "Prefabs/Tetromino_L";
				break;
			case 6: randomTetrominoName = "Prefabs/Tetromino_S";
				break;
			case 7: randomTetrominoName = "Prefabs/Tetromino_Z";
				break;
		}
		
		return randomTetrominoName;
	}

	public void RestartGame ()
	{
		Application.LoadLevel ("Level");
	}
	
	public void MainMenu ()
	{
		Application.LoadLevel ("GameOver");
	}

	public void GameOver ()
	{
		m_gameOver = true;
	}
	
	public Transform GetTransformAtGridPosition (Vector2 pos) {
		// Rows above the grid read as empty; x must already be within 0 to gridWidth - 1.
		if (pos.y > gridHeight - 1) {
			return null;
		}
		else {
			return grid[(int)pos.x, (int)pos.y];
		}
	}
	

	public void SpawnNextTetromino() {

		if(!m_gameStarted)
		{
			// On the first call it creates both the falling piece and a preview.
			m_gameStarted = true;
			//Load random tetronimo
			Instantiate(Resources.Load(GetRandomTetromino(), typeof(GameObject)), new Vector2(5, 28), Quaternion.identity);
			
			m_previewTetromino = (GameObject)Instantiate(Resources.Load(GetRandomTetromino(), typeof(GameObject)), m_previewTetrominoPosition, Quaternion.identity);
			m_previewTetromino.GetComponent<Tetromino>().enabled = false; // disable script
		}
		else{
			// On later calls the preview moves to the spawn point (5, 28), just above the top row,
			// and its script is turned on. A new preview then takes its place.
			m_previewTetromino.transform.localPosition  = new Vector2(5, 28);
			m_nextTetromino = m_previewTetromino;
			m_nextTetromino.GetComponent<Tetromino>().enabled = true; // enable script
			
			m_previewTetromino = (GameObject)Instantiate(Resources.Load(GetRandomTetromino(), typeof(GameObject)), m_previewTetrominoPosition, Quaternion.identity);
			m_previewTetromino.GetComponent<Tetromino>().enabled = false; // disable script
		}
	}
}
