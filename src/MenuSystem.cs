/*
 * Runs the menu scene: PlayAgain starts a sequence in Update that removes the menu's decorative
 * blocks one at a time, with at least m_delayDestroyMino seconds between removals. Odd entries
 * play their destroy effect and even entries are removed plainly. When the tenth entry is reached
 * or the array runs out, LoadLevel1 starts loading the "Level" scene asynchronously. m_loadFlag
 * makes sure the load is requested only once.
 */
using UnityEngine;

public class MenuSystem : MonoBehaviour {

	public destroyMino[] m_mino;

	private bool m_minoDestroyFlag;
	private int m_iterator;
	private float m_delayDestroyMino = 0.01f;
	private float m_delayDestroyMinoCount;

	private float m_delayBeforeLoad = 0.95f;
	private float m_delayBeforeLoadCount;

	private float m_beforeActivateGooglePlay = 1.2f;
	private float m_beforeActivateGooglePlayCount;

	private googlePlayServicesComponent m_googlePlayServicesComponent;

	private bool  m_loadFlag;


	public void buttonRatingClick (){
		if (m_googlePlayServicesComponent != null) {
			m_googlePlayServicesComponent.leaderButton ();
		} else {
			m_googlePlayServicesComponent = FindObjectOfType<googlePlayServicesComponent> ();
			if (m_googlePlayServicesComponent != null) {
				m_googlePlayServicesComponent.leaderButton ();
			}
		}
	}

	// Use this for initialization
	void Start () {
		m_googlePlayServicesComponent = FindObjectOfType<googlePlayServicesComponent> ();

		// A round ended by game over leaves the time scale at 0, which would freeze this scene's
		// timers.
		if (Time.timeScale == 0) {
			Time.timeScale = 1f;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(m_minoDestroyFlag && m_mino!=null)
		{
			if (m_mino.Length > m_iterator) {
				if (m_delayDestroyMino < m_delayDestroyMinoCount) {
					m_delayDestroyMinoCount = 0;

					if(m_iterator == 10){
						LoadLevel1();
					}
					if(m_mino[m_iterator] != null)
					{
						if(m_iterator % 2 == 1)
						{
							m_mino[m_iterator].Destroy_Mino();
						}
						else
						{
							Destroy(m_mino[m_iterator].gameObject);
						}
					}
					m_iterator++;
				} else {
					m_delayDestroyMinoCount += Time.deltaTime;
				}
			}
			else
			{
				LoadLevel1();

				if (m_delayBeforeLoad < m_delayBeforeLoadCount) {

				}
				else
				{
					m_delayBeforeLoadCount += Time.deltaTime;
				}
			}
		}
	}

	void LoadLevel1()
	{	

		if (!m_loadFlag) {
			Debug.Log ("LoadLevel");
			AsyncOperation asyncOperation = Application.LoadLevelAsync("Level");
			// Right after LoadLevelAsync the operation is normally still running, so this usually
			// logs "!isDone".
			if(asyncOperation.isDone)
			{
				Debug.Log ("isDone");
			}
			else{
				Debug.Log ("!isDone");
			}
			m_loadFlag = true;
			Debug.Log ("level complite");
		}
	}

	//exit
	public void quit()
	{
		Debug.Log ("quit");
		Application.Quit ();
	}
	
	//play button
	public void PlayAgain()
	{
		Debug.Log ("before LoadLevel");
		m_minoDestroyFlag = true;
	}
}
