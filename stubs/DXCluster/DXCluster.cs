/*
 * Stand-in for a DX cluster (telnet) server, for hand runs: listens on 127.0.0.1, asks each
 * client for its call ("login: "), then sends it the spots of the file it was given, each as a
 * "DX de" line in the columns the program's parser reads (spotter and colon, frequency ending at
 * column 24, call at 26, comment at 39, time at 70). Lines typed to it (standard input) go to
 * every client: "SPOTTER FREQ CALL comment" as a spot, anything else as it is. A client's
 * "DX FREQ CALL comment" is made a spot from that client and sent to every client; "bye" ends
 * the client's session.
 *   mono DXCluster.exe PORT [SPOTFILE]     (spot file: "SPOTTER FREQ CALL comment" a line)
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

class DXCluster
{
    static readonly List<StreamWriter> clients = new List<StreamWriter>();
    static string[] spotFile = new string[0];

    static void Main(string[] args)
    {
        int port = int.Parse(args[0]);
        if (args.Length > 1)
        {
            spotFile = File.ReadAllLines(args[1]);
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("DX cluster stand-in on 127.0.0.1:" + port + ", " + spotFile.Length + " spot lines");
        Thread typed = new Thread(ReadTyped);
        typed.IsBackground = true;
        typed.Start();
        while (true)
        {
            TcpClient c = listener.AcceptTcpClient();
            Thread t = new Thread(Serve);
            t.IsBackground = true;
            t.Start(c);
        }
    }

    // "DX de SPOTTER:" then the frequency right-aligned to column 24, the call, comment and time.
    static string Spot(string spotter, string freq, string call, string comment)
    {
        string head = "DX de " + spotter + ":";
        if (comment.Length > 30)
        {
            comment = comment.Substring(0, 30);
        }
        return head + freq.PadLeft(Math.Max(1, 25 - head.Length)) + " " + call.ToUpper().PadRight(13) + comment.PadRight(31) + DateTime.UtcNow.ToString("HHmm") + "Z";
    }

    // "SPOTTER FREQ CALL comment" to a spot line; null when the line is not of that form.
    static string SpotFromFields(string line)
    {
        string[] p = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        double f;
        if (p.Length < 3 || !double.TryParse(p[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out f))
        {
            return null;
        }
        return Spot(p[0], p[1], p[2], p.Length > 3 ? p[3] : "");
    }

    static void SendAll(string line)
    {
        Console.WriteLine("> " + line);
        lock (clients)
        {
            foreach (StreamWriter w in clients.ToArray())
            {
                try
                {
                    w.Write(line + "\r\n");
                    w.Flush();
                }
                catch (Exception)
                {
                    clients.Remove(w);
                }
            }
        }
    }

    static void ReadTyped()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                SendAll(SpotFromFields(line) ?? line);
            }
        }
    }

    static void Serve(object o)
    {
        TcpClient c = (TcpClient)o;
        StreamWriter w = null;
        try
        {
            NetworkStream s = c.GetStream();
            StreamReader r = new StreamReader(s, Encoding.ASCII);
            w = new StreamWriter(s, Encoding.ASCII);
            w.Write("DX cluster stand-in\r\n\r\nlogin: ");
            w.Flush();
            string call = (r.ReadLine() ?? "").Trim().ToUpper();
            if (call.Length == 0)
            {
                return;
            }
            Console.WriteLine(call + " logged in");
            lock (clients)
            {
                w.Write("Hello " + call + ", " + spotFile.Length + " spots follow\r\n");
                foreach (string line in spotFile)
                {
                    string spot = SpotFromFields(line);
                    if (spot != null)
                    {
                        w.Write(spot + "\r\n");
                    }
                }
                w.Write(call + " de STANDIN >\r\n");
                w.Flush();
                clients.Add(w);
            }
            string cmd;
            while ((cmd = r.ReadLine()) != null)
            {
                cmd = cmd.Trim();
                Console.WriteLine(call + ": " + cmd);
                if (cmd.ToLower() == "bye")
                {
                    break;
                }
                if (cmd.ToUpper().StartsWith("DX "))
                {
                    string spot = SpotFromFields(call + " " + cmd.Substring(3));
                    if (spot != null)
                    {
                        SendAll(spot);
                        continue;
                    }
                }
                // Blank lines are the client's keep-alive; any other command gets the prompt.
                if (cmd.Length > 0)
                {
                    lock (clients)
                    {
                        w.Write(call + " de STANDIN >\r\n");
                        w.Flush();
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            lock (clients)
            {
                clients.Remove(w);
            }
            c.Close();
        }
    }
}
