using UnityEngine;

public class destroyMino : MonoBehaviour {
	
    // Variable to hold the explosion Prefab
    public GameObject m_destroyEffect;
    // Use this for initialization
    void Start()
    {
    }
    // Update is called once per frame
    void Update()
    {
    }

	/// <summary>
	/// Spawns the effect at the mino's pose when one is assigned, then destroys the mino.
	/// </summary>
	public void Destroy_Mino()
	{
		if (m_destroyEffect != null) {
			Instantiate (m_destroyEffect, transform.position, transform.rotation);
		}
		Destroy (this.gameObject);
	}
}
