using UnityEngine;
using UnityEngine.UI;

public class HUDScript : MonoBehaviour
{
    public Canvas HUD;

    // Use this for initialization
    void Start()
    {
    }

    /// <summary>
    /// Hides the player panel and sets the followed id to 0, which MoveCam treats as a request for
    /// the free camera unless a bot actually has id 0.
    /// </summary>
    public void OnClick()
    {
        HUD.enabled = false;
        MoveCam.id = 0;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
