/*
 * Toggles the music between paused and playing on P or joystick button 0. A one-second debounce
 * stops a held key from flickering it.
 */
using System;
using UnityEngine;

public class MusicScript : MonoBehaviour
{
    public AudioSource Audio;
    public DateTime LastToggle;
    // Use this for initialization
    void Start ()
    {
        LastToggle = System.DateTime.Now;
    }

    void ButtonDown()
    {
        // Toggles are ignored within one second of the last one, so holding the key toggles at
        // most once per second.
        if (LastToggle + new TimeSpan(0, 0, 1) > System.DateTime.Now)
            return;
        if (Audio.isPlaying)
        {
            Audio.Pause();
        }
        else
        {
            Audio.Play();
        }
        LastToggle = System.DateTime.Now;
    }
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKey(KeyCode.P) || Input.GetKey(KeyCode.Joystick1Button0) || Input.GetKey(KeyCode.Joystick2Button0) || Input.GetKey(KeyCode.Joystick3Button0))
        {
            ButtonDown();
        }
	}
}
