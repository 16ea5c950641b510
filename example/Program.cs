// The engine's part and no more: builds in code the scene that the engine would load, with
// blank placeholders for the art, runs its frames, and plays the mouse, keyboard and screen
// through commands typed one a line:
//   type NAME TEXT      sets the text of that object's Text
//   send NAME METHOD    calls METHOD on that object's scripts (a click, OnMouseDown, ...)
//   press KEY           holds a key (a KeyCode name such as Tab, or a key name such as escape)
//   release KEY         lets it go
//   axis NAME VALUE     sets an input axis (Horizontal, Vertical, Zoom, UnZoom, ...)
//   frames N            runs N frames at about 60 a second
//   show [PREFIX]       prints each object whose name starts with PREFIX, with its children
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Build();
        Engine.Frame();
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null)
            Command(line);
        // The client's threads end with the process, as they do in the engine.
        Environment.Exit(0);
    }

    public static void Build()
    {
        Engine.Reset();
        GameObject ui = new GameObject("Ui");
        GameObject input = Child(ui, "InputCanvas");
        LogoEvents logo = new GameObject("Logo").AddComponent<LogoEvents>();
        logo.Ui = ui.AddComponent<Canvas>();
        logo.InputCanvas = input;
        logo.IPAddress = Child(input, "IPAddress").AddComponent<Text>();
        logo.IPPort = Child(input, "IPPort").AddComponent<Text>();
        logo.ChickenObject = Prefab(new GameObject("ChickenObject"));
        logo.RubisObject = Prefab(Jewel("RubisObject"));
        logo.SaphireObject = Prefab(Jewel("SaphireObject"));
        logo.EmeraudeObject = Prefab(Jewel("EmeraudeObject"));
        logo.DiamondObject = Prefab(Jewel("DiamondObject"));
        logo.LinemateObject = Prefab(Jewel("LinemateObject"));
        logo.ThystameObject = Prefab(Jewel("ThystameObject"));
        logo.KoKoNuts = Prefab(new GameObject("KoKoNuts"));
        GameObject chan = new GameObject("UnityChan");
        chan.AddComponent<PlayersScript>();
        chan.AddComponent<Animator>();
        Child(chan, "Bra").AddComponent<MeshRenderer>();
        logo.UnityChan = Prefab(chan);
        GameObject grass = new GameObject("GrassObject");
        logo.GrassObject = grass.AddComponent<Terrain>();
        logo.GrassObject.terrainData = new TerrainData();
        grass.AddComponent<BoxCollider>();
        Prefab(grass);

        GameObject cam = new GameObject("Camera");
        cam.transform.position = new Vector3(0, 10, 0);
        cam.transform.Rotate(60, 0, 0);
        cam.AddComponent<MoveCam>().Cam = cam;

        GameObject hud = new GameObject("HUD");
        Canvas hudCanvas = hud.AddComponent<Canvas>();
        hudCanvas.enabled = false;
        hud.AddComponent<HUDScript>().HUD = hudCanvas;
        foreach (string text in new[] { "ID_Players", "Name_Team", "Lvl_Players", "Thystam_NB", "Rubis_NB",
            "Emeraude_NB", "Saphire_NB", "Linemate_NB", "Diamond_NB", "Nourriture_NB" })
            Child(hud, text).AddComponent<Text>();

        GameObject music = new GameObject("Music");
        music.AddComponent<MusicScript>().Audio = music.AddComponent<AudioSource>();

        GameObject water = new GameObject("Water");
        water.AddComponent<MoveWater>().Go = water;
        water.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] {
            new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 0, 1), new Vector3(1, 0, 1) } };
        water.AddComponent<MeshCollider>();
        water.AddComponent<MeshRenderer>();

        new GameObject("InitMaps").AddComponent<InitMaps>();
        new GameObject("MirrorReflection").AddComponent<MirrorReflection>();
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static GameObject Jewel(string name)
    {
        GameObject jewel = new GameObject(name);
        jewel.AddComponent<JewelsScript>();
        return jewel;
    }

    private static GameObject Prefab(GameObject go)
    {
        Engine.Prefab(go);
        return go;
    }

    public static void Command(string line)
    {
        string[] word = line.Trim().Split(new[] { ' ' }, 3);
        try
        {
            switch (word[0])
            {
                case "type":
                    Find(word[1]).GetComponent<Text>().text = word.Length > 2 ? word[2] : "";
                    break;
                case "send":
                    foreach (MonoBehaviour script in Find(word[1]).GetComponents<MonoBehaviour>())
                        Engine.Call(script, word[2]);
                    break;
                case "press":
                case "release":
                    Input.SetKey(word[1], word[0] == "press");
                    break;
                case "axis":
                    Input.SetAxis(word[1], float.Parse(word[2], CultureInfo.InvariantCulture));
                    break;
                case "frames":
                    for (int i = int.Parse(word[1]); i > 0 && !Engine.Quitting; i--)
                        Engine.Frame();
                    break;
                case "show":
                    string prefix = word.Length > 1 ? word[1] : "";
                    foreach (GameObject go in Engine.Objects.Where(o => o.name.StartsWith(prefix)
                        && (o.transform.parent == null || !o.transform.parent.name.StartsWith(prefix))).ToList())
                        Show(go, "");
                    break;
                default:
                    Console.WriteLine("commands: type NAME TEXT, send NAME METHOD, press KEY, release KEY, axis NAME VALUE, frames N, show [PREFIX]");
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine("bad command: " + line + ": " + e.Message);
        }
    }

    private static GameObject Find(string name)
    {
        GameObject go = Engine.Objects.FirstOrDefault(o => o.name == name);
        if (go == null)
            throw new ArgumentException("no object " + name);
        return go;
    }

    private static void Show(GameObject go, string indent)
    {
        Transform t = go.transform;
        Console.WriteLine(indent + go.name + (go.activeInHierarchy ? " active" : " inactive") + " at " + t.position
            + " rotation " + t.rotation.eulerAngles + " scale " + t.localScale + " "
            + string.Join(" ", go.GetComponents<Component>().Where(c => !(c is Transform))));
        foreach (Transform child in t)
            Show(child.gameObject, indent + "  ");
    }
}
