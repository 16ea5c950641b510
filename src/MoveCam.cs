/*
 * Moves the main camera. If a bot's id equals the static id, which PlayersScript sets on click and
 * HUDScript resets, the camera sits on that player's model and copies its facing. Otherwise axis
 * input pans and zooms it, clamped to the map bounds. Escape quits the application and kills the
 * game.
 */
using System.Collections.Generic;
using UnityEngine;

public class MoveCam : MonoBehaviour
{
    public GameObject Cam;
    /// <summary>
    /// Setting this to an id that matches no bot returns the camera to free movement.
    /// </summary>
    public static int id;

    private Quaternion StartRotation;

    // Use this for initialization
    void Start ()
    {
        StartRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        List<Bot> pl = LogoEvents._ZappyClient.PlayersList;
        bool follow = false;

        // The lock is held while iterating, because the client mutates PlayersList.
        LogoEvents._ZappyClient.LockMaps();
        foreach (Bot b in pl)
        {
            if (b.id == id)
            {
                // Relies on the "Players_" + id name that Bot.Draw gives the model.
                GameObject go = GameObject.Find("Players_" + id);
                if (go != null)
                {
                    Cam.transform.position = new Vector3(go.transform.position.x, 2, go.transform.position.z);
                    Cam.transform.rotation = go.transform.rotation;
                    follow = true;
                }
            }
        }
        LogoEvents._ZappyClient.UnlockMaps();

        if (follow == false)
        {
            // Horizontal axis moves along world x and Vertical along z.
            var currentX = Input.GetAxis("Horizontal") * 50 * Time.deltaTime + Cam.transform.position.x;
            var zoom = -Input.GetAxis("Zoom");
            var unzoom = Input.GetAxis("UnZoom");
            var scroll = Input.GetAxis("Mouse ScrollWheel");

            var currentY = Cam.transform.position.y;
            // Zoom, UnZoom and the scroll wheel add up and move the camera at 50 units per second
            // per unit of axis; the height is then clamped to 5..20.
            currentY += Time.deltaTime * 50 * (zoom + unzoom + scroll);

            var currentZ = Input.GetAxis("Vertical") * 50 * Time.deltaTime + Cam.transform.position.z;

            currentY = (currentY > 20) ? 20 : currentY;
            currentY = (currentY < 5) ? 5 : currentY;

            if (LogoEvents._ZappyClient != null && LogoEvents._ZappyClient.maps != null)
            {

                // x is kept within -1 to 2*width-1, and z within -1 to 2*height-1; for example, a
                // map 10 cells wide allows x up to 19.
                currentZ = (currentZ < -1) ? -1 : currentZ;
                currentZ = (currentZ > (((LogoEvents._ZappyClient.maps.getY() * 2) - 1)) ?(((LogoEvents._ZappyClient.maps.getY() * 2) - 1)) :currentZ);
                currentX = (currentX < -1) ? -1 : currentX;
                currentX = (currentX > (((LogoEvents._ZappyClient.maps.getX() * 2) - 1))? (((LogoEvents._ZappyClient.maps.getX() * 2) - 1)) : currentX);
            }

            Cam.transform.position = new Vector3(currentX, currentY, currentZ);
            // This rotates the script's own object back to its start rotation, not Cam.
            transform.rotation = StartRotation;
        }

        if (Input.GetKey("escape"))
        {
            // Application.Quit has no effect inside the editor, but KillGame still runs.
            Application.Quit();
            LogoEvents._ZappyClient.KillGame();
        }
    }
}
