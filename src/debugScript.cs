using UnityEngine;

/// <summary>
/// An empty component, so attaching it adds no behaviour.
/// </summary>
public class debugScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
