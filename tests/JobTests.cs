/*
 * Drives the viewer end to end: the constructor builds the scene and runs one frame, then each
 * test plays the server's part over a loopback TCP socket and checks the scene objects. Listen
 * opens a listener on a free port, and Click types the address and port and presses the logo
 * button. Accept takes the connection, waits for the viewer's GRAPHIC request and writes protocol
 * lines back. Until steps frames until a condition holds, and Dispose closes the server socket
 * before stopping the listener so the client sees the end. The tests share the static Engine,
 * Program and client, so they depend on running one at a time.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each job of the viewer, through the scene that example/ builds, its commands and the frame
/// loop, with a listener on 127.0.0.1 as the server's side.
/// </summary>
public class JobTests : IDisposable
{
    /// <summary>
    /// Set by Listen, or directly by a test that reopens a port; Dispose stops it only if it was
    /// set.
    /// </summary>
    private TcpListener _listener;
    /// <summary>
    /// The accepted socket that stands for the server; it stays null until Accept runs, so Dispose
    /// skips it for tests that never connect.
    /// </summary>
    private Socket _server;

    public JobTests()
    {
        // The scene is rebuilt for each test instance, and one frame runs so that objects exist
        // before the first lookup.
        Program.Build();
        Engine.Frame();
    }

    public void Dispose()
    {
        if (_server != null)
        {
            // Closing the server side first lets the client notice the end; SpinUntil then waits
            // at most 3000 ms for IsConnected to turn false before the short sleep.
            _server.Close();
            SpinWait.SpinUntil(() => !LogoEvents._ZappyClient.IsConnected(), 3000);
            Thread.Sleep(50);
        }
        if (_listener != null)
            _listener.Stop();
    }

    private static GameObject Obj(string name)
    {
        // Returns null when no object has the name, which the tests use to check that a player or
        // egg was removed.
        return Engine.Objects.FirstOrDefault(o => o.name == name);
    }

    private static string Text(string name)
    {
        return Obj(name).GetComponent<Text>().text;
    }

    private static string Anim(string name)
    {
        return Obj(name).GetComponent<Animator>().state;
    }

    private static string Label(string resource)
    {
        // A resource's count label is the Nb_Object at the same x and z, whatever its height;
        // First throws if no label sits there.
        Vector3 at = Obj(resource).transform.position;
        return Engine.Objects.First(o => o.name == "Nb_Object" && o.transform.position.x == at.x
            && o.transform.position.z == at.z).GetComponent<TextMesh>().text;
    }

    private static void Frames(int count)
    {
        // Frames go through the program's own "frames" command rather than Engine.Frame.
        Program.Command("frames " + count);
    }

    /// <summary>
    /// Steps at most 300 frames and checks done before each one, then returns one last check, so a
    /// condition that never holds gives false to Assert.True instead of hanging.
    /// </summary>
    private static bool Until(Func<bool> done)
    {
        for (int i = 0; i < 300 && !done(); i++)
            Engine.Frame();
        return done();
    }

    /// <summary>
    /// Both fields are typed before the click, because the button reads them when it is pressed.
    /// </summary>
    private void Click(int port)
    {
        Program.Command("type IPAddress 127.0.0.1");
        Program.Command("type IPPort " + port);
        Program.Command("send Logo ClickBtn");
    }

    private int Listen()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
        _listener = new TcpListener(IPAddress.Loopback, 0);
        _listener.Start();
        return ((IPEndPoint)_listener.LocalEndpoint).Port;
    }

    /// <summary>Takes the viewer's connection, and answers its GRAPHIC with these lines.</summary>
    private void Accept(string lines)
    {
        // Poll waits up to 5,000,000 microseconds, that is 5 s, so a viewer that never connects
        // fails the assertion instead of blocking in AcceptSocket.
        Assert.True(_listener.Server.Poll(5000000, SelectMode.SelectRead));
        _server = _listener.AcceptSocket();
        // The viewer's GRAPHIC line must arrive before any server line is written.
        Requests("GRAPHIC\n");
        Send(lines);
    }

    private void Connect(string lines)
    {
        // Click, then Accept, then wait for IsConnected, then two more frames so the sent lines
        // have been handled before the test asserts.
        Click(Listen());
        Accept(lines);
        Assert.True(Until(() => LogoEvents._ZappyClient.IsConnected()));
        Frames(2);
    }

    private void Send(string lines)
    {
        // A newline is appended so the last line is terminated; Send("") therefore sends a lone
        // newline.
        _server.Send(Encoding.ASCII.GetBytes(lines + "\n"));
    }

    /// <summary>What the viewer sent, read until it holds the wanted text.</summary>
    private string Requests(string wanted)
    {
        string got = "";
        byte[] buffer = new byte[4096];
        // With a 6000 ms timeout, Receive throws instead of waiting forever when the wanted text
        // never comes.
        _server.ReceiveTimeout = 6000;
        while (!got.Contains(wanted))
            got += Encoding.ASCII.GetString(buffer, 0, _server.Receive(buffer));
        return got;
    }

    [Fact]
    public void J1ConnectionScreenConnectsAndHides()
    {
        GameObject logo = Obj("Logo");
        // Hovering must grow the logo beyond scale 1 within ten frames.
        Program.Command("send Logo OnMouseEnter");
        Frames(10);
        Assert.True(logo.transform.localScale.x > 1);
        Program.Command("send Logo OnMouseExit");

        Click(Listen());
        Accept("msz 1 1");
        Frames(5);
        // While the connection is pending, the input fields are hidden and the logo turns; the
        // whole UI canvas goes away only once the connection completes.
        Assert.True(LogoEvents._ZappyClient.IsConnecting());
        Assert.False(Obj("InputCanvas").activeInHierarchy);
        Assert.NotEqual(0f, logo.transform.rotation.eulerAngles.z);
        Assert.True(Until(() => !Obj("Ui").GetComponent<Canvas>().enabled));
        Assert.False(Obj("InputCanvas").activeInHierarchy);
    }

    [Fact]
    public void J1RefusedConnectionShowsTheFieldsAgainAndMayBeRetried()
    {
        int port = Listen();
        // The listener is stopped so the port refuses; the viewer must then show the fields again,
        // and a new listener on the same port takes the retry.
        _listener.Stop();
        Click(port);
        Frames(10);
        Assert.False(LogoEvents._ZappyClient.IsConnecting());
        Assert.True(Obj("InputCanvas").activeInHierarchy);

        _listener = new TcpListener(IPAddress.Loopback, port);
        _listener.Start();
        Click(port);
        Accept("msz 1 1");
        Assert.True(Until(() => !Obj("Ui").GetComponent<Canvas>().enabled));
    }

    [Fact]
    public void J1PortThatIsNotANumberMakesNoAttempt()
    {
        Program.Command("type IPAddress 127.0.0.1");
        // "42x" does not parse as a port, so no attempt starts and the logo stays unrotated.
        Program.Command("type IPPort 42x");
        Program.Command("send Logo ClickBtn");
        Frames(5);
        Assert.False(LogoEvents._ZappyClient.IsConnecting());
        Assert.True(Obj("InputCanvas").activeInHierarchy);
        Assert.Equal(0f, Obj("Logo").transform.rotation.eulerAngles.z);
    }

    [Fact]
    public void J2BoardShowsTerrainGridAndResourcesWithCounts()
    {
        // Each bct line gives x and y and then seven counts: tile 0 0 has one NOURRITURE and two
        // THYSTAME, and tile 1 1 has three LINEMATE; a zero count hides that resource.
        Connect("msz 2 2\nbct 0 0 1 0 0 0 0 0 2\nbct 1 1 0 3 0 0 0 0 0");
        float[,] heights = Obj("GrassObject(Clone)").GetComponent<Terrain>().terrainData.GetHeights(0, 0, 8, 8);
        Assert.Equal(new[] { 0f, 0.5f, 2f }, new[] { heights[0, 3], heights[1, 3], heights[3, 3] });
        Assert.Equal(6, Engine.Objects.Count(o => o.name == "Line maps"));
        Assert.True(Obj("NOURRITURE_0_0").activeInHierarchy);
        Assert.True(Obj("THYSTAME_0_0").activeInHierarchy);
        Assert.False(Obj("LINEMATE_0_0").activeInHierarchy);
        Assert.True(Obj("LINEMATE_1_1").activeInHierarchy);
        Assert.Equal("2", Label("THYSTAME_0_0"));
        Assert.Equal("3", Label("LINEMATE_1_1"));

        // The line is split across two writes with frames in between, so the viewer must wait for
        // the newline before applying it; THYSTAME then drops to 0, hides, and its label reads
        // "0".
        _server.Send(Encoding.ASCII.GetBytes("bct 0 0 1 0 0"));
        Frames(2);
        Send(" 0 0 0 0");
        Assert.True(Until(() => !Obj("THYSTAME_0_0").activeInHierarchy));
        Assert.Equal("0", Label("THYSTAME_0_0"));
    }

    [Fact]
    public void J2QuitsOnlyForASideAbove50()
    {
        Connect("");
        Frames(30);
        Assert.False(Engine.Quitting);
        // A 50-wide map stays open, but a side of 51 makes the viewer quit.
        Send("msz 51 2");
        Assert.True(Until(() => Engine.Quitting));
    }

    [Fact]
    public void J3PlayersStandWalkTurnAndDie()
    {
        // pnw gives id, x, y, orientation, level and team; the Bra colour follows the level, so
        // level 1 shows red and level 2 shows green whatever the team name.
        Connect("msz 3 3\npnw 1 0 0 1 1 red\npnw 2 2 2 2 2 blue");
        Assert.True(Until(() => Obj("Players_2") != null && Anim("Players_2") != null && Anim("Players_1") != null));
        GameObject one = Obj("Players_1");
        Assert.Equal(new Vector3(1, 1, 5), one.transform.position);
        Assert.Equal(Color.red, one.transform.Find("Bra").GetComponent<Renderer>().material.color);
        Assert.Equal(Color.green, Obj("Players_2").transform.Find("Bra").GetComponent<Renderer>().material.color);

        // Moving player 1 from x 0 to x 1 shifts its position from 1 to 3, or two units per tile;
        // orientation 2 gives 90 degrees, and level 3 turns the Bra blue.
        Send("ppo 1 1 0 2\nplv 1 3");
        Assert.True(Until(() => Anim("Players_1") == "Walk"));
        Assert.True(Until(() => Anim("Players_1") == "Wait"));
        Assert.Equal(new Vector3(3, 1, 5), one.transform.position);
        Assert.InRange(one.transform.rotation.eulerAngles.y, 89.9f, 90.1f);
        Assert.Equal(Color.blue, one.transform.Find("Bra").GetComponent<Renderer>().material.color);

        Send("pdi 2");
        Assert.True(Until(() => Obj("Players_2") == null));
        // After a death, the viewer asks again about player 1 with plv, pin and ppo, in that
        // order.
        Assert.Contains("plv 1\npin 1\nppo 1\n", Requests("ppo 1\n"));
    }

    [Fact]
    public void J4IncantationDabsTheNamedPlayersUntilItEnds()
    {
        Connect("msz 2 2\npnw 1 0 0 1 1 red\npnw 2 1 1 1 2 blue");
        Assert.True(Until(() => Anim("Players_1") == "Wait" && Anim("Players_2") == "Wait"));
        // pic names tile 0 0, level 2 and then the players; only player 1 is listed, so player 2
        // keeps waiting.
        Send("pic 0 0 2 1");
        Assert.True(Until(() => Anim("Players_1") == "Dab"));
        Frames(3);
        Assert.Equal("Wait", Anim("Players_2"));
        Send("pie 0 0 1");
        Assert.True(Until(() => Anim("Players_1") == "Wait"));
    }

    [Fact]
    public void J5EggLiesOnItsTileUntilItHatchesOrDies()
    {
        // enw gives egg id, player, x and y; egg 5 on tile x 1 sits at x 3, matching the two units
        // per tile of the players.
        Connect("msz 2 2\npnw 1 0 0 1 1 red\nenw 5 1 1 0");
        Assert.Single(Engine.Objects, o => o.name == "Egg_5");
        Assert.Equal(new Vector3(3, 1.4f, 3.5f), Obj("Egg_5").transform.position);
        Send("eht 5");
        Assert.True(Until(() => Obj("Egg_5") == null));

        Send("enw 1 1 0 1");
        Assert.True(Until(() => Obj("Egg_1") != null));
        // Egg 1 and player 1 share a number but are separate objects, so removing the egg must
        // leave the player.
        Send("edi 1");
        Assert.True(Until(() => Obj("Egg_1") == null));
        Assert.NotNull(Obj("Players_1"));
    }

    [Fact]
    public void J6PlayerPanelShowsTheClickedPlayerLive()
    {
        // pin gives id, x, y and seven counts, shown in the panel fields in the order listed
        // below.
        Connect("msz 2 2\npnw 1 1 0 1 3 red\npin 1 1 0 4 1 2 3 4 5 6");
        Assert.True(Until(() => Anim("Players_1") != null));
        Program.Command("send Players_1 OnMouseDown");
        Assert.True(Obj("HUD").GetComponent<Canvas>().enabled);
        Assert.Equal(new[] { "1", "red", "3", "4", "1", "2", "3", "4", "5", "6" }, new[] { "ID_Players", "Name_Team",
            "Lvl_Players", "Nourriture_NB", "Linemate_NB", "Emeraude_NB", "Rubis_NB", "Diamond_NB", "Saphire_NB",
            "Thystam_NB" }.Select(Text));
        Frames(2);
        // Selecting the player brings the camera to (3, 2, 3); closing the panel puts it back at
        // height 5.
        Assert.Equal(new Vector3(3, 2, 3), Obj("Camera").transform.position);

        Send("pin 1 1 0 9 1 2 3 4 5 6");
        Assert.True(Until(() => Text("Nourriture_NB") == "9"));
        Program.Command("send HUD OnClick");
        Frames(2);
        Assert.False(Obj("HUD").GetComponent<Canvas>().enabled);
        Assert.Equal(5f, Obj("Camera").transform.position.y);
    }

    [Fact]
    public void J7CameraMovesWithinTheMapAndEscapeQuits()
    {
        Connect("msz 10 10");
        Transform cam = Obj("Camera").transform;
        Program.Command("axis Horizontal 1");
        Program.Command("axis Zoom 1");
        Frames(30);
        // Held long enough, the camera stops at (19, 5, -1) on a 10 by 10 map.
        Assert.Equal(new Vector3(19, 5, -1), cam.position);
        Program.Command("axis Horizontal -1");
        Program.Command("axis Zoom 0");
        Program.Command("axis UnZoom 1");
        float start = Time.time;
        Frames(2);
        // Both x and y move 50 units per second of game time, so the expected spot is traced from
        // Time.time across two frames.
        float moved = 50 * (Time.time - start);
        Assert.InRange(cam.position.x, 19 - moved - 0.01f, 19 - moved + 0.01f);
        Assert.InRange(cam.position.y, 5 + moved - 0.01f, 5 + moved + 0.01f);
        Frames(20);
        // Zooming out stops at height 20.
        Assert.Equal(20f, cam.position.y);
        Program.Command("press escape");
        Frames(1);
        Assert.True(Engine.Quitting);
        Assert.True(Until(() => !LogoEvents._ZappyClient.IsConnected()));
    }

    [Fact]
    public void J8LabelsShowOnlyWhileTabIsHeld()
    {
        Connect("msz 1 1\nbct 0 0 1 0 0 0 0 0 0");
        // All is true for an empty set, so the first Assert.False also shows that at least one
        // label exists and is hidden.
        Func<bool> shown = () => Engine.Objects.Where(o => o.name == "Nb_Object").All(o => o.GetComponent<MeshRenderer>().enabled);
        Assert.False(shown());
        Program.Command("press Tab");
        Frames(1);
        Assert.True(shown());
        Program.Command("release Tab");
        Frames(1);
        Assert.DoesNotContain(Engine.Objects, o => o.name == "Nb_Object" && o.GetComponent<MeshRenderer>().enabled);
    }

    [Fact]
    public void J9MusicTogglesAtMostOnceASecond()
    {
        AudioSource audio = Obj("Music").GetComponent<AudioSource>();
        // The one-second wait clears the toggle limit counted since the scene was built; P is then
        // never released, and playback must stop again within the following frames.
        Thread.Sleep(1000);
        Program.Command("press P");
        Frames(1);
        Assert.True(audio.isPlaying);
        Frames(30);
        Assert.True(audio.isPlaying);
        Assert.True(Until(() => !audio.isPlaying));
    }

    [Fact]
    public void J10JewelsSpinAndWaterWaves()
    {
        Connect("msz 1 1\nbct 0 0 0 1 0 0 0 0 0");
        Transform jewel = Obj("LINEMATE_0_0").transform;
        GameObject water = Obj("Water");
        float turned = jewel.rotation.eulerAngles.y;
        float start = Time.time;
        Vector3 vertex = water.GetComponent<MeshFilter>().mesh.vertices[0];
        string offsets = water.GetComponent<Renderer>().material.ToString();
        Frames(5);
        // Jewels turn 180 degrees per second; adding 360 and taking the remainder handles the
        // angle wrapping past 360.
        float spin = 180 * (Time.time - start);
        Assert.InRange((jewel.rotation.eulerAngles.y - turned + 360) % 360, spin - 0.1f, spin + 0.1f);
        Assert.NotEqual(vertex, water.GetComponent<MeshFilter>().mesh.vertices[0]);
        Assert.Contains("_WaveMap", offsets);
        Assert.NotEqual(offsets, water.GetComponent<Renderer>().material.ToString());
    }

    [Fact]
    public void J11ServerEndQuits()
    {
        Connect("msz 1 1");
        Assert.False(Engine.Quitting);
        // Only the server side closes here, and the viewer must quit on its own.
        _server.Close();
        Assert.True(Until(() => Engine.Quitting));
    }
}
