using UnityEngine;

public class JewelsScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Spins 180 degrees per second of frame time.
        transform.Rotate(0, 180 * Time.deltaTime, 0);
    }
}
