/*
 * Client side of the TCP API: connects to a master program at Host:Port to ask whether the
 * entity just entered is already worked or confirmed there. Nothing connects unless
 * APIClientEntityLookupEnabled is set.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    class N3FJPAPIClient
    {
        public static string Host = "127.0.0.1";

        public static int Port = 1100;

        public static bool APIClientEntityLookupEnabled = false;

        private static TcpClient client;

        #region Check Master File For Entity
        /// <summary>
        /// Asks the master program about the entity in FieldName (for example "COUNTRYWORKED") and
        /// shows its answer in the label. Does nothing while the lookup is off or the field is
        /// empty.
        /// </summary>
        public static void CheckMasterFileForEntity(string Entity, Label lblDialogue, string FieldName)
        {
            if (!APIClientEntityLookupEnabled || Entity.Trim().Length == 0)
            {
                return;
            }
            AskMasterAboutEntity(Entity, lblDialogue, FieldName);
        }

        /// <summary>
        /// Sends ENTITYCHECK and waits up to two seconds for the ENTITYRESPONSE, passing over the
        /// field changes the master sends to all its programs. The connection is kept for the
        /// next question; one that fails is dropped and made again next time.
        /// </summary>
        private static void AskMasterAboutEntity(string Entity, Label lblDialogue, string FieldName)
        {
            try
            {
                if (client == null || !client.Connected)
                {
                    client = new TcpClient(Host, Port);
                    client.ReceiveTimeout = 2000;
                }
                NetworkStream stream = client.GetStream();
                byte[] question = Encoding.ASCII.GetBytes("<CMD><ENTITYCHECK><FIELD>" + FieldName + "</FIELD><VALUE>" + Entity.Trim() + "</VALUE></CMD>\r\n");
                stream.Write(question, 0, question.Length);
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.IndexOf("<ENTITYRESPONSE>", StringComparison.OrdinalIgnoreCase) > -1 && StringFunctions.ParseFieldInXMLRecord(line, "FIELD") == FieldName)
                    {
                        string answer = Entity.Trim() + " on the master log: ";
                        if (StringFunctions.ParseFieldInXMLRecord(line, "WORKED") != "TRUE")
                        {
                            answer += "not worked!";
                        }
                        else if (StringFunctions.ParseFieldInXMLRecord(line, "CONFIRMED") != "TRUE")
                        {
                            answer += "worked, not confirmed.";
                        }
                        else
                        {
                            answer += "worked and confirmed.";
                        }
                        lblDialogue.Text = answer;
                        return;
                    }
                }
                CloseClient();
            }
            catch (Exception ex)
            {
                CloseClient();
                lblDialogue.Text = "Unable to ask the master log at " + Host + ":" + Port + " about " + Entity.Trim() + ".  " + ex.Message;
            }
        }
        #endregion

        #region Close Client
        /// <summary>
        /// Drops the connection to the master program if one is open.
        /// </summary>
        public static void CloseClient()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
        }
        #endregion
    }
}
