/*
 * Stand-in for a K1EL Winkeyer (the CW keyer of keying option 3), a serial device. start.sh runs
 * it behind a pseudo-terminal (socat), so the program's port setting points at that terminal;
 * here the bytes the program writes arrive on standard input and the keyer's answers go out on
 * standard output. It keeps the keyer's state (host mode, speed, echo, the text waiting to be
 * keyed), keys the text at the speed set, echoes each character once keyed, reports busy and
 * idle status, and writes to the log file given as first argument what it is told:
 *   OPEN / CLOSE, SPEED n, TEXT <characters given>, CLEAR, KEY DOWN / KEY UP.
 * A number written to the file <log>.pot turns the speed pot to that position; the keyer then
 * reports it as it does when the knob is turned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

class Winkeyer
{
    // Parameter bytes that follow each command byte 0x00..0x1F (admin 0x00: its sub-command).
    static readonly int[] ParameterCount = { 1, 1, 1, 1, 2, 3, 1, 0, 0, 1, 0, 1, 1, 1, 1, 15, 1, 1, 1, 0, 1, 0, 1, 1, 1, 1, 1, 2, 1, 1, 0, 0 };

    static readonly object sync = new object();
    static readonly Queue<char> waiting = new Queue<char>();
    static Stream output;
    static string logPath;
    static int speed = 20;
    static int potMinimum = 5;
    static bool echo = false;
    static bool busy = false;
    // Counts clear-buffer commands, so a character cut off by one is not echoed.
    static int clears = 0;

    static void Main(string[] args)
    {
        logPath = args[0];
        output = Console.OpenStandardOutput();
        new Thread(KeyText) { IsBackground = true }.Start();
        Stream input = Console.OpenStandardInput();
        List<byte> command = new List<byte>();
        StringBuilder given = new StringBuilder();
        byte[] buffer = new byte[256];
        int read;
        while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
        {
            for (int i = 0; i < read; i++)
            {
                byte b = buffer[i];
                if (command.Count == 0 && b >= 0x20)
                {
                    given.Append((char)b);
                    lock (sync)
                    {
                        waiting.Enqueue((char)b);
                    }
                    continue;
                }
                command.Add(b);
                int needed = 1 + ParameterCount[command[0]] + (command[0] == 0x00 && command.Count > 1 && command[1] == 0x04 ? 1 : 0);
                if (command.Count >= needed)
                {
                    Flush(given);
                    Command(command.ToArray());
                    command.Clear();
                }
            }
            Flush(given);
        }
    }

    static void Flush(StringBuilder given)
    {
        if (given.Length > 0)
        {
            Log("TEXT " + given);
            given.Clear();
        }
    }

    static void Command(byte[] c)
    {
        switch (c[0])
        {
            case 0x00:
                if (c[1] == 0x02)
                {
                    Log("OPEN");
                    // Version 23 (WK2.3), the answer to host open.
                    Send(23);
                }
                else if (c[1] == 0x03)
                {
                    Log("CLOSE");
                }
                else if (c[1] == 0x04)
                {
                    Send(c[2]);
                }
                break;
            case 0x02:
                speed = c[1];
                Log("SPEED " + speed);
                break;
            case 0x05:
                potMinimum = c[1];
                break;
            case 0x0A:
                lock (sync)
                {
                    waiting.Clear();
                    clears++;
                    if (busy)
                    {
                        busy = false;
                        Send(0xC0);
                    }
                }
                Log("CLEAR");
                break;
            case 0x0B:
                Log(c[1] == 1 ? "KEY DOWN" : "KEY UP");
                break;
            case 0x0E:
                echo = (c[1] & 0x04) != 0;
                break;
            case 0x15:
                Send((byte)(busy ? 0xC4 : 0xC0));
                break;
        }
    }

    /// <summary>
    /// Keys the waiting characters one by one, a character taking 10 dot lengths (1200/WPM ms),
    /// as PARIS does on average; busy while there is text, idle after.
    /// </summary>
    static void KeyText()
    {
        while (true)
        {
            char c = '\0';
            int cleared;
            lock (sync)
            {
                if (waiting.Count > 0)
                {
                    c = waiting.Dequeue();
                    if (!busy)
                    {
                        busy = true;
                        Send(0xC4);
                    }
                }
                else if (busy)
                {
                    busy = false;
                    Send(0xC0);
                }
                cleared = clears;
            }
            if (c == '\0')
            {
                TurnPot();
                Thread.Sleep(50);
                continue;
            }
            Thread.Sleep(10 * 1200 / Math.Max(5, speed));
            if (echo && cleared == clears)
            {
                Send((byte)c);
            }
        }
    }

    static void TurnPot()
    {
        string pot = logPath + ".pot";
        if (File.Exists(pot))
        {
            int position;
            int.TryParse(File.ReadAllText(pot).Trim(), out position);
            File.Delete(pot);
            Log("POT " + (potMinimum + position));
            Send((byte)(0x80 | (position & 0x3F)));
        }
    }

    static void Send(byte b)
    {
        lock (output)
        {
            output.WriteByte(b);
            output.Flush();
        }
    }

    static void Log(string line)
    {
        lock (logPath)
        {
            File.AppendAllText(logPath, line + "\n");
        }
    }
}
