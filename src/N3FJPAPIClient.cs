/*
 * Client side of the TCP API: connects to a master program at Host:Port to ask whether the
 * entity just entered is already worked or confirmed there. Nothing connects unless
 * APIClientEntityLookupEnabled is set.
 */
using System;
using System.Net.Sockets;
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

        private static void AskMasterAboutEntity(string Entity, Label lblDialogue, string FieldName)
        {
            throw new NotImplementedException();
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
