/*
 * Models one player on the map as a Bot that Unity can instantiate from. It is built either from a
 * space-separated server line or from explicit values. Later lines update its level, position with
 * orientation, and inventory in place. Died, StartIncantation and EndIncantation flip the Alive
 * and Evolution flags that PlayersScript reads. Draw spawns the player model from the LogoEvents
 * prefab at the centre of the bot's 2-unit cell, with grid y flipped so that row 0 sits at the far
 * edge.
 */
using System;
using UnityEngine;

public class Bot : UnityEngine.Object
{
    public int x { get; private set; }
    public int y { get; private set; }
    public int id { get; private set; }
    public bool Alive { get; private set; }
    public bool Evolution { get; private set; }
    public int Niveau { get; private set; }
    public string TeamName { get; private set; }
    public int[] _Ressource { get; private set; }
    public float CurrentOrientation { get; private set; }

    public GameObject Entity;
    /// <summary>
    /// Orientation codes 1 to 4 index this table as code - 1, so code 2 gives 90 degrees; a code
    /// outside 1..4 throws IndexOutOfRangeException.
    /// </summary>
    private float[] _Orientation = { 0, 90, 180, 270 };

    public Bot(string cmd)
    {
        _Ressource = new int[7];
        // tok[0] is skipped; tokens 1 to 6 are id, x, y, orientation code, level and team, so "A 3
        // 4 5 2 1 red" gives id 3 at (4,5), 90 degrees, level 1.
        string[] tok = cmd.Split(' ');
        this.id = Convert.ToInt32(tok[1]);
        this.x = Convert.ToInt32(tok[2]);
        this.y = Convert.ToInt32(tok[3]);
        CurrentOrientation = _Orientation[Convert.ToInt32(tok[4]) - 1];
        this.Niveau = Convert.ToInt32(tok[5]);
        this.TeamName = tok[6];
        Alive = true;
    }
    public Bot(int Id, int X, int Y, int niveau, string Teamname)
    {
        _Ressource = new int[7];
        id = Id;
        x = X;
        y = Y;
        CurrentOrientation = _Orientation[0];
        Niveau = niveau;
        TeamName = Teamname;
        Alive = true;
    }
    public void setNiveau(string str)
    {
        string[] tok = str.Split(' ');

        // The level is the third of exactly three tokens.
        if (tok.Length != 3)
            throw new Exception("Can't set Ressource : Bad tab lenght");

        Niveau = Convert.ToInt32(tok[2]);
    }
    public void setPosition(string str)
    {
        string[] tok = str.Split(' ');

        if (tok.Length != 5)
            throw new Exception("Can't set Ressource : Bad tab lenght");

        x = Convert.ToInt32(tok[2]);
        y = Convert.ToInt32(tok[3]);
        CurrentOrientation = _Orientation[Convert.ToInt32(tok[4]) - 1];
    }
    public void setRessource(string str)
    {
        string[] tok = str.Split(' ');

        // Eleven tokens: x and y at 2 and 3, then seven counts in Case.Ressource order.
        if (tok.Length != 11)
            throw new Exception("Can't set Ressource : Bad tab lenght");

        x = Convert.ToInt32(tok[2]);
        y = Convert.ToInt32(tok[3]);

        for (int t = 0; t < 7; t++)
        {
            _Ressource[t] = Convert.ToInt32(tok[4 + t]);
        }
    }
    public void Died()
    {
        Alive = false;
    }
    public void StartIncantation()
    {
        Evolution = true;
    }
    public void EndIncantation()
    {
        Evolution = false;
    }
    public void Draw(LogoEvents ctx)
    {
        int maxy = LogoEvents._ZappyClient.maps.getY() * 2;
        Quaternion rotation = new Quaternion();
        Entity = Instantiate(ctx.UnityChan);
        // For a map 10 cells high, maxy is 20 and cell (3,2) lands at (7, 1, 15).
        Entity.transform.position = new Vector3((x * 2) + 1, 1, (maxy - ((y * 2) + 1)));
        rotation.eulerAngles = new Vector3(0, CurrentOrientation, 0);
        Entity.transform.rotation = rotation;
        Entity.name = "Players_" + id;
    }
}
