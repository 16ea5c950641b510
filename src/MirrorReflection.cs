using UnityEngine;

/// <summary>
/// Runs in the editor as well, though it does nothing yet.
/// </summary>
[ExecuteInEditMode]
public class MirrorReflection : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
