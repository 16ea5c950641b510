// Stand-in for the game server, which is not rebuilt: it takes one viewer on 127.0.0.1:PORT,
// prints each line that the viewer sends, sends the lines of FILE once GRAPHIC has come, then
// each line typed on standard input. At the end of its input it closes the connection.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

static class GameServer
{
    static int Main(string[] args)
    {
        if (args.Length < 1)
        {
            Console.Error.WriteLine("usage: GameServer PORT [FILE]");
            return 2;
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("listening on 127.0.0.1:" + args[0]);
        using (TcpClient viewer = listener.AcceptTcpClient())
        {
            NetworkStream stream = viewer.GetStream();
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string line;
            while ((line = reader.ReadLine()) != null && line != "GRAPHIC")
                Console.WriteLine("< " + line);
            Console.WriteLine("< " + line);
            if (args.Length > 1)
                Send(stream, File.ReadAllText(args[1]));
            new Thread(() =>
            {
                try
                {
                    string request;
                    while ((request = reader.ReadLine()) != null)
                        Console.WriteLine("< " + request);
                }
                catch (IOException)
                {
                }
            }) { IsBackground = true }.Start();
            while ((line = Console.ReadLine()) != null)
                Send(stream, line + "\n");
        }
        listener.Stop();
        return 0;
    }

    static void Send(NetworkStream stream, string text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(text.Replace("\r\n", "\n"));
        stream.Write(bytes, 0, bytes.Length);
    }
}
