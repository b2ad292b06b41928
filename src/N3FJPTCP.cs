/*
 * The TCP API: other programs connect on Variables.N3FJPTCPPort and receive the main form's entry
 * fields as they change, the enter event, edit/delete events and (when asked for) key presses.
 * FormAction carries out one API command on the main form; the program itself also uses it to
 * relist the main list and to write to the dialogue label. Initialize runs at every start, but
 * the port is only opened when Variables.N3FJPTCPEnabled is set.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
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

        public static void Open()
        {
            throw new NotImplementedException();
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

        private static void ProcessAPICommand(string name, string value)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
