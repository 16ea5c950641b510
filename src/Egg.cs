/*
 * Models one egg on the map. Its id and cell come from a server line, while the team name is
 * passed in separately. Draw spawns an enlarged, tipped-over model near the cell centre.
 */
using System;
using UnityEngine;

public class Egg : UnityEngine.Object
{
    public int x { get; private set; }
    public int y { get; private set; }
    public int id { get; private set; }
    public bool Alive { get; private set; }
    public string TeamName { get; private set; }

	public GameObject Entity;

	public Egg(string cmd, string Teamname)
    {
        // Only tokens 1, 3 and 4 are read, as id, x and y; tok[2] is ignored.
        string[] tok = cmd.Split(' ');
        this.id = Convert.ToInt32(tok[1]);
        this.x = Convert.ToInt32(tok[3]);
        this.y = Convert.ToInt32(tok[4]);
        this.TeamName = Teamname;
        Alive = true;
    }
    public void Died()
    {
        Alive = false;
    }
	public void Draw(LogoEvents ctx)
	{
        int maxy = LogoEvents._ZappyClient.maps.getY() * 2;
        Quaternion rotation = new Quaternion();
		Entity = Instantiate(ctx.KoKoNuts);
        Entity.transform.localScale = new Vector3(2.8f, 2.8f, 2.8f);
        // Uses the same cell mapping as Bot.Draw, but raised to 1.4 and shifted 0.5 along z.
        Entity.transform.position = new Vector3((x * 2)+1, 1.4f, (maxy - ((y * 2) + 1)) + 0.5f);
        rotation.eulerAngles = new Vector3(90, 0, 0);
		Entity.transform.rotation = rotation;
		Entity.name = "Egg_" + id;
    }
}
