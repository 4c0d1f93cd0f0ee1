using UnityEngine;
using UnityEngine.UI;

public class DestroyObjectOverTime : MonoBehaviour {

	/// <summary>
	/// Seconds until destruction; zero or less destroys on the first Update.
	/// </summary>
	public float TimeToDie;
	public bool m_soundEffect;
	public float m_soundEffectOffset;

	AudioSource m_audioSource;

	void Start () {
		m_audioSource = GetComponent<AudioSource> ();
	}

	void Update ()
	{
		if (m_soundEffect)
		{
			//exanine the sound, sometimes objects are resused so it needs updating
			if (m_audioSource == null)
				m_audioSource = GetComponent<AudioSource> ();

			if(m_soundEffectOffset <= 0.0f)
			{
				if (m_audioSource != null) 
				{
					// Cleared only when a source exists, so the lookup retries each frame and the
					// sound plays just once.
					m_soundEffect = false;
					m_audioSource.Play ();
				}
			}
			else
			{
				//count down the delay before the sound plays
				m_soundEffectOffset -= Time.deltaTime;
			}
		}

		//	kill self when timer expires
		if (TimeToDie <= 0) 
			Destroy (gameObject);
		else
			TimeToDie -= Time.deltaTime;
	}

}
