/*
 * The TCP API: other programs connect on Variables.N3FJPTCPPort and receive the main form's entry
 * fields as they change, the enter event, edit/delete events and (when asked for) key presses.
 * FormAction carries out one API command on the main form; the program itself also uses it to
 * relist the main list and to write to the dialogue label. Initialize runs at every start, but
 * the port is only opened when Variables.N3FJPTCPEnabled is set.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace ZalleDor
{
    class N3FJPTCP
    {
        #region Fields
        /// <summary>
        /// Coordinates from the last callbook lookup; -999 means none, and they are reset after
        /// each logged contact.
        /// </summary>
        public static double LatFromCallbookLookup = -999;
        public static double LongFromCallbookLookup = -999;

        /// <summary>
        /// Number of connected programs that asked to receive key presses.
        /// </summary>
        public static int SendKeypressValues = 0;

        /// <summary>
        /// Set while the log is being sorted or records deleted, so API commands that touch the
        /// log are held off.
        /// </summary>
        public static bool SortingOrDeleting = false;

        private static Form mainForm;
        private static List<Control> entryControls = new List<Control>();
        private static Label dialogueLabel;
        private static RigInterface rigInterface;

        private static TcpListener listener;
        private static readonly List<TcpClient> clients = new List<TcpClient>();
        #endregion

        #region Initialize, Open and Close
        /// <summary>
        /// Keeps the form, its entry controls, the dialogue label and the rig interface that API
        /// commands act on.
        /// </summary>
        public static void Initialize(Form form, List<Control> controls, Label lblDialogue, RigInterface rfi)
        {
            mainForm = form;
            entryControls = controls;
            dialogueLabel = lblDialogue;
            rigInterface = rfi;
        }

        /// <summary>
        /// Listens on Variables.N3FJPTCPPort; each program that connects is read on its own
        /// thread. A port that cannot be opened is reported and the API stays closed.
        /// </summary>
        public static void Open()
        {
            try
            {
                listener = new TcpListener(IPAddress.Any, Variables.N3FJPTCPPort);
                listener.Start();
                TcpListener opened = listener;
                Thread accepting = new Thread(() => AcceptPrograms(opened));
                accepting.IsBackground = true;
                accepting.Start();
            }
            catch (Exception ex)
            {
                listener = null;
                MessageBox.Show("Error opening the TCP API on port " + Variables.N3FJPTCPPort + ".\r\n\r\n" + ex.Message, "Error Opening TCP API", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static void AcceptPrograms(TcpListener opened)
        {
            try
            {
                while (true)
                {
                    TcpClient program = opened.AcceptTcpClient();
                    lock (clients)
                    {
                        clients.Add(program);
                    }
                    Thread reading = new Thread(() => ReadProgram(program));
                    reading.IsBackground = true;
                    reading.Start();
                }
            }
            catch (Exception)
            {
                // Close stopped the listener.
            }
        }

        /// <summary>
        /// Commands end with </CMD>; line breaks between them are ignored.
        /// </summary>
        private static void ReadProgram(TcpClient program)
        {
            StringBuilder received = new StringBuilder();
            byte[] buffer = new byte[4096];
            try
            {
                NetworkStream stream = program.GetStream();
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    received.Append(Encoding.ASCII.GetString(buffer, 0, count));
                    string text = received.ToString();
                    int end;
                    while ((end = text.IndexOf("</CMD>", StringComparison.OrdinalIgnoreCase)) > -1)
                    {
                        string command = text.Substring(0, end + 6).Trim();
                        text = text.Substring(end + 6);
                        CarryOutCommand(command);
                    }
                    received.Clear();
                    received.Append(text);
                }
            }
            catch (Exception)
            {
                // The program went away or the API was closed.
            }
            lock (clients)
            {
                clients.Remove(program);
            }
            program.Close();
        }

        private static void CarryOutCommand(string command)
        {
            if (!command.StartsWith("<CMD><", StringComparison.OrdinalIgnoreCase) || command.IndexOf('>', 6) < 0)
            {
                Send("<CMD><ERROR><VALUE>Unknown command</VALUE></CMD>");
                return;
            }
            string name = command.Substring(6, command.IndexOf('>', 6) - 6).ToUpper();
            // Commands that read or add to the log wait while it is being sorted or deleted from.
            if (name == "ENTER" || name == "ENTITYCHECK")
            {
                while (SortingOrDeleting)
                {
                    Thread.Sleep(100);
                }
            }
            if (name == "ENTITYCHECK")
            {
                // Only reads the log, so it is answered on this thread.
                Send(EntityCheck(StringFunctions.ParseFieldInXMLRecord(command, "FIELD"), StringFunctions.ParseFieldInXMLRecord(command, "VALUE")));
                return;
            }
            FormAction(command);
        }

        /// <summary>
        /// Whether the log holds a contact whose field (for example COUNTRYWORKED, the record's
        /// fldCountryWorked) has the value, and whether one of them is confirmed (QSL received).
        /// </summary>
        private static string EntityCheck(string field, string value)
        {
            FieldInfo recordField = typeof(VariablesQSORecord).GetField("fld" + field, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            bool worked = false;
            bool confirmed = false;
            if (recordField != null)
            {
                foreach (VariablesQSORecord qso in QSOList.QSOlist.ToArray())
                {
                    if (string.Equals(Convert.ToString(recordField.GetValue(qso)), value, StringComparison.OrdinalIgnoreCase))
                    {
                        worked = true;
                        confirmed = confirmed || qso.fldQSLR == "Y";
                    }
                }
            }
            return "<CMD><ENTITYRESPONSE><FIELD>" + field + "</FIELD><VALUE>" + value + "</VALUE><WORKED>" + worked.ToString().ToUpper() +
                "</WORKED><CONFIRMED>" + confirmed.ToString().ToUpper() + "</CONFIRMED></CMD>";
        }

        /// <summary>
        /// Stops listening and drops every connected program; with the API off nothing is open.
        /// </summary>
        public static void Close()
        {
            if (listener != null)
            {
                listener.Stop();
                listener = null;
            }
            lock (clients)
            {
                foreach (TcpClient client in clients)
                {
                    client.Close();
                }
                clients.Clear();
                SendKeypressValues = 0;
            }
        }
        #endregion

        #region Send
        /// <summary>
        /// Sends one message to every connected program. A program whose connection fails is
        /// dropped; with none connected nothing is sent.
        /// </summary>
        public static void Send(string message)
        {
            byte[] data = Encoding.ASCII.GetBytes(message + "\r\n");
            lock (clients)
            {
                for (int i = clients.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        clients[i].GetStream().Write(data, 0, data.Length);
                    }
                    catch (Exception)
                    {
                        // A program that has gone away is simply forgotten.
                        clients[i].Close();
                        clients.RemoveAt(i);
                    }
                }
            }
        }

        public static void SendKeypress(string key, string modifiers)
        {
            Send("<CMD><KEYPRESS><KEY>" + key + "</KEY><MODIFIERS>" + modifiers + "</MODIFIERS></CMD>");
        }

        /// <summary>
        /// Tells the connected programs that a contact was just logged.
        /// </summary>
        public static void EnterEvent()
        {
            Send("<CMD><ENTEREVENT></CMD>");
        }

        /// <summary>
        /// Passes on the new text of an entry field (or of the band, mode or dialogue label) that
        /// just changed.
        /// </summary>
        public static void UpdateAllTextboxChanges(object sender, EventArgs e)
        {
            Control control = (Control)sender;
            Send("<CMD><CONTROLCHANGE><CONTROL>" + control.Name.ToUpper() + "</CONTROL><VALUE>" + control.Text + "</VALUE></CMD>");
        }
        #endregion

        #region Form Action
        /// <summary>
        /// Carries out one command of the form "<CMD><NAME><VALUE>...</VALUE></CMD>" on the main
        /// form, on its own thread. MAINFORMLIST relists the main list and UPDATEDIALOGUE shows the
        /// value in the dialogue label.
        /// </summary>
        public static void FormAction(string command)
        {
            string name = command.Replace("<CMD>", "");
            name = name.Substring(1, name.IndexOf('>') - 1).ToUpper();
            string value = StringFunctions.ParseFieldInXMLRecord(command, "VALUE");

            if (mainForm.InvokeRequired)
            {
                mainForm.Invoke(new Action(() => CarryOutFormAction(name, value)));
            }
            else
            {
                CarryOutFormAction(name, value);
            }
        }

        private static void CarryOutFormAction(string name, string value)
        {
            switch (name)
            {
                case "MAINFORMLIST":
                    ListView mainList = (ListView)mainForm.Controls.Find("listView1", true)[0];
                    int count = -1;
                    int.TryParse(value, out count);
                    MainWorker.ListCallsInMainList(mainForm, mainList, count);
                    break;
                case "UPDATEDIALOGUE":
                    dialogueLabel.Text = value;
                    break;
                default:
                    // The rest of the API's commands come with the TCP API itself.
                    ProcessAPICommand(name, value);
                    break;
            }
        }

        /// <summary>
        /// An entry field's name (TXTENTRYCALL...) puts the value in that field, whose change then
        /// goes out to every program as CONTROLCHANGE. ENTER logs the entry as the Enter key does
        /// (ENTEREVENT follows), CLEAR empties it, CALLTAB leaves the call field, READFIELDS answers with every entry field,
        /// CHANGEFREQ tunes the rig (kHz), KEYPRESSON/OFF start and stop the key presses.
        /// </summary>
        private static void ProcessAPICommand(string name, string value)
        {
            Control field = entryControls.Find(c => c.Name.ToUpper() == name);
            if (field != null)
            {
                field.Text = value;
                return;
            }
            switch (name)
            {
                case "ENTER":
                    ((Form1)mainForm).LogTheContact();
                    break;
                case "CLEAR":
                    ((Form1)mainForm).ClearLocalAllEntryTextBoxes();
                    break;
                case "CALLTAB":
                    // As a Tab out of the call field: the next field becomes active and the call
                    // field's leave work (country, zones, earlier contacts, callbooks) runs.
                    Control call = entryControls.Find(c => c.Name == "txtEntryCall");
                    mainForm.ActiveControl = mainForm.GetNextControl(call, true) ?? call;
                    ((Form1)mainForm).txtEntryCall_Leave(mainForm, EventArgs.Empty);
                    break;
                case "READFIELDS":
                    foreach (Control control in entryControls)
                    {
                        Send("<CMD><FIELD><CONTROL>" + control.Name.ToUpper() + "</CONTROL><VALUE>" + control.Text + "</VALUE></CMD>");
                    }
                    break;
                case "CHANGEFREQ":
                    double kHz;
                    if (double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out kHz))
                    {
                        RigInterface.ChangeFrequency(kHz, false);
                    }
                    break;
                case "KEYPRESSON":
                    Interlocked.Increment(ref SendKeypressValues);
                    break;
                case "KEYPRESSOFF":
                    if (SendKeypressValues > 0)
                    {
                        Interlocked.Decrement(ref SendKeypressValues);
                    }
                    break;
                default:
                    Send("<CMD><ERROR><VALUE>Unknown command " + name + "</VALUE></CMD>");
                    break;
            }
        }
        #endregion
    }
}
