using UnityEngine;

public class JewelsScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Uses fixedDeltaTime inside Update, so the spin is 180 degrees per fixed step count, not
        // per second of frame time.
        transform.Rotate(0, 180 * Time.fixedDeltaTime, 0);
    }
}
