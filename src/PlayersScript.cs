/*
 * Attached to each player model. It finds its Bot by parsing its own object name, "Players_<id>",
 * under the client lock. Each frame it then colours the level ring, and it snaps or walks the
 * model toward the bot's current cell and orientation. It also picks the Dab, Walk or Wait
 * animation. When the HUD shows this bot's id, the HUD text is refreshed too. Clicking the model
 * opens the HUD, fills it and points MoveCam at this bot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PlayersScript : MonoBehaviour
{
    /// <summary>
    /// Empty until the bot is found. Duplicate ids would put several bots here, and the loop below
    /// drives them all.
    /// </summary>
    private List<Bot> players;
    public Canvas HUD;
    /// <summary>
    /// Twice the map height, cached once a map exists; it stays zero before that.
    /// </summary>
    private int maxy;

    private Text ID_Players;
    private Text Name_Team;
    private Text Lvl_Players;
    private Text Thystam_NB;
    private Text Rubis_NB;
    private Text Emeraude_NB;
    private Text Saphire_NB;
    private Text Linemate_NB;
    private Text Diamond_NB;
    private Text Nourriture_NB;

    private GameObject Bra;
    /// <summary>
    /// Movement speed in units per second; rotation uses vitesse * 180, which is 720 degrees per
    /// second.
    /// </summary>
    float vitesse = 4;

    // Use this for initialization
    void Start()
    {
        players = new List<Bot>();

        // These lookups go by object name, so each HUD element must exist when Start runs, or
        // GetComponent on null throws.
        HUD = GameObject.Find("HUD").GetComponent<Canvas>();
        Bra = transform.Find("Bra").gameObject;
        ID_Players = GameObject.Find("ID_Players").GetComponent<Text>();
        Name_Team = GameObject.Find("Name_Team").GetComponent<Text>();
        Lvl_Players = GameObject.Find("Lvl_Players").GetComponent<Text>();
        Thystam_NB = GameObject.Find("Thystam_NB").GetComponent<Text>();
        Rubis_NB = GameObject.Find("Rubis_NB").GetComponent<Text>();
        Emeraude_NB = GameObject.Find("Emeraude_NB").GetComponent<Text>();
        Saphire_NB = GameObject.Find("Saphire_NB").GetComponent<Text>();
        Linemate_NB = GameObject.Find("Linemate_NB").GetComponent<Text>();
        Diamond_NB = GameObject.Find("Diamond_NB").GetComponent<Text>();
        Nourriture_NB = GameObject.Find("Nourriture_NB").GetComponent<Text>();
    }

    public void OnMouseDown()
    {
        HUD.enabled = true;
        // If the bot has not been found yet, the HUD opens still showing the previous text.
        if (players.Count > 0)
        {
            ID_Players.text = players[0].id.ToString();
            Lvl_Players.text = players[0].Niveau.ToString();
            Name_Team.text = players[0].TeamName;
            Thystam_NB.text = players[0]._Ressource[(int)Case.Ressource.THYSTAME].ToString();
            // Labels map to resources the same way RessourceObject picks prefabs: Rubis shows
            // SIBUR, Emeraude DERAUMERE, Saphire PHIRAS and Diamond MENDIANE.
            Rubis_NB.text = players[0]._Ressource[(int)Case.Ressource.SIBUR].ToString();
            Emeraude_NB.text = players[0]._Ressource[(int)Case.Ressource.DERAUMERE].ToString();
            Saphire_NB.text = players[0]._Ressource[(int)Case.Ressource.PHIRAS].ToString();
            Linemate_NB.text = players[0]._Ressource[(int)Case.Ressource.LINEMATE].ToString();
            Diamond_NB.text = players[0]._Ressource[(int)Case.Ressource.MENDIANE].ToString();
            Nourriture_NB.text = players[0]._Ressource[(int)Case.Ressource.NOURRITURE].ToString();
            MoveCam.id = players[0].id;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Computed once; a map whose height is 0 keeps this retried every frame.
        if (maxy == 0 &&  LogoEvents._ZappyClient != null && LogoEvents._ZappyClient.maps != null)
            maxy = LogoEvents._ZappyClient.maps.getY() * 2;
        if (players.Count < 1)
        {
            Debug.Log("LOOOL");
            // "Players_12" splits into two tokens and yields id 12. Any other shape returns, and
            // the lookup is retried next frame.
            string[] tok = name.Split('_');
            if (tok.Length != 2)
                return;
            int id;
            if (!int.TryParse(tok[1], out id))
                return;
            LogoEvents._ZappyClient.LockMaps();
            // Builds a new list of the matching references while the lock is held.
            players = LogoEvents._ZappyClient.PlayersList.Where(x => x.id == id).ToList();
            LogoEvents._ZappyClient.UnlockMaps();
        }
        else
        {
            if (players.Count > 0)
            {
                // Every player instance shares the same HUD texts, so only the one whose id is
                // displayed writes to them.
                if (ID_Players.text == players[0].id.ToString())
                {
                    Lvl_Players.text = players[0].Niveau.ToString();
                    Name_Team.text = players[0].TeamName;
                    Thystam_NB.text = players[0]._Ressource[(int)Case.Ressource.THYSTAME].ToString();
                    Rubis_NB.text = players[0]._Ressource[(int)Case.Ressource.SIBUR].ToString();
                    Emeraude_NB.text = players[0]._Ressource[(int)Case.Ressource.DERAUMERE].ToString();
                    Saphire_NB.text = players[0]._Ressource[(int)Case.Ressource.PHIRAS].ToString();
                    Linemate_NB.text = players[0]._Ressource[(int)Case.Ressource.LINEMATE].ToString();
                    Diamond_NB.text = players[0]._Ressource[(int)Case.Ressource.MENDIANE].ToString();
                    Nourriture_NB.text = players[0]._Ressource[(int)Case.Ressource.NOURRITURE].ToString();
                }

            }
            foreach (Bot b in players)
            {
                // Ring colours are set for levels 1 to 8, and any other level hides the ring. The
                // colour is set per bot, so with several bots the last one wins.
                switch (b.Niveau)
                {
                    case 1:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = Color.red;
                        break;
                    case 2:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = Color.green;
                        break;
                    case 3:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = Color.blue;
                        break;
                    case 4:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = Color.yellow;
                        break;
                    case 5:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = Color.magenta;
                        break;
                    case 6:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = new Color32(106, 25, 10, 255);
                        break;
                    case 7:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = new Color32(155, 255, 233, 255);
                        break;
                    case 8:
                        Bra.GetComponent<Renderer>().enabled = true;
                        Bra.GetComponent<Renderer>().material.color = new Color(255, 255, 255);
                        break;
                    default:
                        Bra.GetComponent<Renderer>().enabled = false;
                        break;
                }
                // A target more than 3 units away, over one cell, is snapped to instead of walked
                // to. For example, a wrap from x 0 to x 9 is 18 units and teleports.
                if (Vector3.Distance(new Vector3((b.x * 2) + 1, 1, (maxy - ((b.y * 2) + 1))), b.Entity.transform.position) > 3)
                {
                    b.Entity.transform.position = new Vector3((b.x * 2) + 1, 1, (maxy - ((b.y * 2) + 1)));
                }
                // Dab plays during an incantation whatever the movement.
                if (b.Evolution == true)
                {
                    GetComponent<Animator>().Play("Dab");
                }
                else
                {
                    // The exact test works because MoveTowards lands on the target once it is
                    // within one step.
                    if (Vector3.Distance(new Vector3((b.x * 2) + 1, 1, (maxy - ((b.y * 2) + 1))), b.Entity.transform.position) != 0)
                    {
                        GetComponent<Animator>().Play("Walk");
                    }
                    else
                    {
                        GetComponent<Animator>().Play("Wait");
                    }
                }
                // Moves at 4 units per second and turns 720 degrees per second the short way toward
                // the server orientation.
                b.Entity.transform.position = Vector3.MoveTowards(b.Entity.transform.position, new Vector3((b.x * 2) + 1, 1, (maxy - ((b.y * 2) + 1))), Time.deltaTime * vitesse);
                b.Entity.transform.rotation = Quaternion.RotateTowards(b.Entity.transform.rotation, Quaternion.Euler(new Vector3(0, b.CurrentOrientation, 0)), Time.deltaTime * vitesse * 180);
            }
        }
    }
}
