using UnityEngine;

public class ItemScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Resource count labels are shown only while Tab or joystick button 1 is held, and are
        // hidden again on the next frame after release.
        GetComponent<MeshRenderer>().enabled = Input.GetKey(KeyCode.Tab) || Input.GetKey(KeyCode.Joystick1Button1) || Input.GetKey(KeyCode.Joystick2Button1);
    }
}
