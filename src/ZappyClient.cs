/*
 * Connects to a TCP server as a graphic client, then reads newline-ended commands on a background
 * thread and applies them to the map, the player list and the egg list. InitClient must run before
 * TryConnect, because it creates the socket and the map. TryConnect starts a thread that connects;
 * on success, that thread starts Updater. Updater reads and dispatches under a mutex and, every
 * three seconds, asks the server for each player's level, inventory and position. The rendering
 * side calls UpdateMaps, which takes the same mutex to draw and prune players and eggs.
 */
using System;
using System.Text;
using System.Net.Sockets;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ZappyClient
{
    /// <summary>
    /// Set by TryConnect. It is cleared when the connect fails or once Updater starts.
    /// </summary>
    private bool _IsTryingToConnect;
    /// <summary>
    /// True only from the start of Updater's loop to its end.
    /// </summary>
    private bool _IsConnected;
    private Socket _TCPClient;
    private String _ServerIP;
    private int _ServerPort;
    private Thread _Thread;
    private Thread _Updater;
    /// <summary>
    /// Text after the last newline of earlier reads, kept until the rest of its line arrives.
    /// </summary>
    private String _Partial = string.Empty;

    public List<Bot> PlayersList { get; private set; }

    public List<Egg> EggList { get; private set; }

    /// <summary>
    /// Time of the last status poll, used by Updater's three-second interval.
    /// </summary>
    private DateTime LastUpdate = DateTime.Now;
    /// <summary>
    /// A Mutex belongs to the thread that took it, so each LockMaps must be matched by UnlockMaps
    /// on the same thread.
    /// </summary>
    private Mutex _mtx = new Mutex();

    public Maps             maps { get; private set; }

    public ZappyClient()
    {
        _IsTryingToConnect = false;
        _ServerPort = 0;
        _ServerIP = null;
        _IsConnected = false;
        PlayersList = new List<Bot>();
        EggList = new List<Egg>();
    }

    public void InitClient()
    {
        _TCPClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        this.maps = new Maps();
    }

    /// <summary>
    /// Runs on _Thread. The connect blocks, then the socket is switched to non-blocking,
    /// "GRAPHIC\n" announces the client and Updater is started. Any exception clears both flags, so
    /// TryConnect can be called again.
    /// </summary>
    private void Connect()
    {
        _IsTryingToConnect = true;
        try
        {
            Debug.Log(_ServerIP);
            Debug.Log(_ServerPort);
            _TCPClient.Connect(_ServerIP, _ServerPort);
            // Non-blocking mode makes readCmd's Receive throw instead of waiting when no data is
            // queued, so Updater never stalls while holding the lock.
            _TCPClient.Blocking = false;
            _TCPClient.NoDelay = true;
            _TCPClient.Send(Encoding.UTF8.GetBytes("GRAPHIC\n"));
            Debug.Log("Connected");
            _Updater = new Thread(Updater);
            _Updater.Start();
        }
        catch
        {
            _IsConnected = false;
            _IsTryingToConnect = false;
            Debug.Log("Connecting Failed");
        }
    }

    public bool     IsConnected()
    {
        return _IsConnected;
    }

    public bool     IsConnecting()
    {
        return _IsTryingToConnect;
    }

    /// <summary>
    /// The 300 ms pause comes before the connected flag is set. When the socket stops being
    /// connected, the loop exits and the application quits.
    /// </summary>
    private void Updater()
    {
        Thread.Sleep(300);
        _IsConnected = true;
        _IsTryingToConnect = false;
        while (_TCPClient.Connected)
        {
            LockMaps();
            getInfo();
            UnlockMaps();
            // For example, after a poll at 12:00:00, the next one is sent on the first pass after
            // 12:00:03. Each known player gets three requests, and the replies are handled by
            // getInfo.
            if (_TCPClient.Connected && LastUpdate + new TimeSpan(0, 0, 3) < DateTime.Now)
            {
                LockMaps();
                foreach (Bot b in PlayersList)
                {
                    _TCPClient.Send(Encoding.UTF8.GetBytes("plv " + b.id + "\n"));
                    _TCPClient.Send(Encoding.UTF8.GetBytes("pin " + b.id + "\n"));
                    _TCPClient.Send(Encoding.UTF8.GetBytes("ppo " + b.id + "\n"));
                }
                UnlockMaps();
                LastUpdate = DateTime.Now;
            }
        }
        _IsConnected = false;
        Application.Quit();
    }

    /// <summary>
    /// Runs on the caller's thread under the lock, so the reader cannot change the lists while they
    /// are drawn. Any player or egg without an Entity is drawn. Any that is no longer alive has its
    /// object destroyed.
    /// </summary>
    public void     UpdateMaps(LogoEvents ctx)
    {
        List<Bot> ToRemove = new List<Bot>();
        List<Egg> ToRemoveEgg = new List<Egg>();

        LockMaps();

        if (maps.DrawMaps(ctx))
            maps.DrawCases(ctx);
        foreach (Bot b in PlayersList)
        {
            if (b.Entity == null)
                b.Draw(ctx);
            if (!b.Alive)
            {
                ctx.DestroyObjectOnGame(b.Entity);
                ToRemove.Add(b);
            }
        }
        foreach (Egg e in EggList)
        {
            if (e.Entity == null)
                e.Draw(ctx);
            if (!e.Alive)
            {
                ctx.DestroyObjectOnGame(e.Entity);
                ToRemoveEgg.Add(e);
            }
        }
        // Removal waits until after the loops, because removing from a list inside its own foreach
        // throws.
        foreach (Bot b in ToRemove)
        {
            PlayersList.Remove(b);
        }
        foreach (Egg e in ToRemoveEgg)
        {
            EggList.Remove(e);
        }
        UnlockMaps();
    }

    public void     LockMaps()
    {
        _mtx.WaitOne();
    }

    public void     UnlockMaps()
    {
        _mtx.ReleaseMutex();
    }

    private string readCmd()
    {
        byte[] received;
        string tmp = string.Empty;
        int len;

        // Only the bytes of each read are decoded.
        received = new byte[_TCPClient.ReceiveBufferSize];
        try
        {
            // The loop stops when non-blocking Receive throws because no data is waiting. A read of
            // 0 bytes means the server closed the connection, which ends Updater.
            while ((len = _TCPClient.Receive(received)) > 0)
            {
                tmp += Encoding.UTF8.GetString(received, 0, len);
            }
            _TCPClient.Close();
        }
        catch (Exception)
        {
        }
        return (tmp);
    }

    public void KillGame()
    {
        // Closing the socket fails a pending connect and ends Updater's loop.
        _TCPClient.Close();
    }

    /// <summary>
    /// The text left over from earlier reads is joined to the new data and split on newlines. Each
    /// complete line is dispatched by its first token. A failing line is logged and skipped, so the
    /// lines after it still run.
    /// </summary>
    private void     getInfo()
    {
        int     id = 0;

        try
        {
            if (_TCPClient.Connected)
            {
                // For example, a leftover "ms" plus the new data "z 10 8\nbct 0" splits into "msz
                // 10 8" and "bct 0", and "bct 0" is kept for later.
                string[] AllMsg = (_Partial + readCmd()).Split('\n');
                // The last segment is a line that its newline has not ended yet: it waits for the
                // next read.
                _Partial = AllMsg[AllMsg.Length - 1];
                // Blanking the kept segment makes the loop skip it.
                AllMsg[AllMsg.Length - 1] = string.Empty;
                foreach (string toComp in AllMsg)
                {
                    // Skips an empty segment, which is what an empty read or a final newline
                    // leaves.
                    if (toComp.Length != 0)
                    {
                        Debug.Log(toComp);
                        try
                        {
                            string cmd = toComp.Split(' ')[0];
                            switch (cmd)
                            {
                                case "msz":
                                    maps.Init(toComp);
                                    break;
                                case "bct":
                                    maps.setCase(toComp);
                                    break;
                                case "pnw":
                                    {
                                        // The Bot is built from the whole line. It is added only
                                        // if no player has that id and the id is not 0.
                                        Bot b = new Bot(toComp);

                                        id = Convert.ToInt32(toComp.Split(' ')[1]);
                                        List<Bot> PlayerSearch = (from x in PlayersList where x.id == id select x).ToList();
                                        if (PlayerSearch.Count < 1 && id != 0)
                                            PlayersList.Add(b);
                                    }
                                    break;

                                // pin, ppo and plv give the whole line to every player whose id
                                // matches token 1. An unknown id changes nothing.
                                case "pin":
                                    {
                                        id = Convert.ToInt32(toComp.Split(' ')[1]);
                                        foreach (Bot b in PlayersList)
                                        {
                                            if (b.id == id)
                                                b.setRessource(toComp);
                                        }
                                    }
                                    break;

                                case "ppo":
                                    {
                                        id = Convert.ToInt32(toComp.Split(' ')[1]);
                                        foreach (Bot b in PlayersList)
                                        {
                                            if (b.id == id)
                                                b.setPosition(toComp);
                                        }
                                    }
                                    break;

                                case "plv":
                                    {
                                        id = Convert.ToInt32(toComp.Split(' ')[1]);
                                        foreach (Bot b in PlayersList)
                                        {
                                            if (b.id == id)
                                                b.setNiveau(toComp);
                                        }
                                    }
                                    break;

                                // Only marks the player as dead. UpdateMaps destroys and removes
                                // it later.
                                case "pdi":
                                    {
                                        id = Convert.ToInt32(toComp.Split(' ')[1]);
                                        foreach (Bot b in PlayersList)
                                        {
                                            if (b.id == id)
                                                b.Died();
                                        }
                                    }
                                    break;
                                case "pic":
                                    {
                                        string[] list;
                                        list = toComp.Split(' ');
                                        // Tokens from index 4 on are the ids of the players taking
                                        // part in the incantation.
                                        for (int i = 4; i < list.Count(); i++)
                                        {
                                            id = Convert.ToInt32(list[i]);
                                            foreach (Bot b in PlayersList)
                                            {
                                                if (b.id == id)
                                                    b.StartIncantation();
                                            }
                                        }
                                        break;
                                    }
                                // Ends the incantation of every player standing on the x, y given
                                // by tokens 1 and 2.
                                case "pie":
                                    {

                                        int x, y;

                                        x = Convert.ToInt32(toComp.Split(' ')[1]);
                                        y = Convert.ToInt32(toComp.Split(' ')[2]);
                                        foreach (Bot b in PlayersList)
                                        {
                                            if (b.x == x && b.y == y)
                                                b.EndIncantation();
                                        }
                                        break;
                                    }

                                // The parent player's id is token 2. The egg takes that player's
                                // team name, and no egg is made if the parent is unknown.
                                case "enw":
                                    {
                                        id = Convert.ToInt32(toComp.Split(' ')[2]);
                                        foreach (Bot b in PlayersList)
                                        {
                                            if (b.id == id)
                                            {
                                                Egg e = new Egg(toComp, b.TeamName);
                                                EggList.Add(e);
                                            }
                                        }
                                        break;
                                    }
                                // Both commands mark the matching egg dead, and UpdateMaps removes
                                // it.
                                case "edi":
                                case "eht":
                                    {
                                        id = Convert.ToInt32(toComp.Split(' ')[1]);
                                        foreach (Egg e in EggList)
                                        {
                                            if (e.id == id)
                                                e.Died();
                                        }
                                        break;
                                    }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.Log("Can't exec CMD : " + e.Message);
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.Message + " " + e.Source);
        }
    }

    /// <summary>
    /// Does nothing while a connect is running or a connection is up. The flag is set before the
    /// thread starts, so a second call is ignored. The address and port are stored before Start, so
    /// Connect reads them.
    /// </summary>
    public void TryConnect(String ip, int port)
    {
        if (_IsTryingToConnect || _IsConnected)
            return;
        _IsTryingToConnect = true;
        _Thread = new Thread(Connect);
        _ServerIP = ip;
        _ServerPort = port;
        _Thread.Start();
    }
}
