/*
 * Stand-in for OmniRig, the COM rig-control server (its interop namespace OmniRigX), which does
 * not exist off Windows. It keeps the COM object model's names (OmniRigX server, Rig1 and Rig2
 * of type RigX, the RigParamX and RigStatusX values) but holds one simulated rig per slot in
 * memory: frequency in Hz, mode and transmit state. Only the members RigInterface uses are here.
 * For hand runs, OMNIRIGX_FILE1 and OMNIRIGX_FILE2 may name a text file per rig holding
 * "FREQUENCY_HZ MODE TX", e.g. "7180000 SSB_L RX" (MODE and TX as below, without the PM_ prefix).
 * Editing the file turns the rig, as a user turning the radio's dial; what the program sets is
 * written back to it, so the rig's state can be read there.
 */
using System;
using System.IO;

namespace OmniRigX
{
    /// <summary>
    /// Parameter values as OmniRig reports them for mode and transmit state.
    /// </summary>
    public enum RigParamX
    {
        PM_UNKNOWN = 0x00000001,
        PM_RX = 0x00200000,
        PM_TX = 0x00400000,
        PM_CW_U = 0x00800000,
        PM_CW_L = 0x01000000,
        PM_SSB_U = 0x02000000,
        PM_SSB_L = 0x04000000,
        PM_DIG_U = 0x08000000,
        PM_DIG_L = 0x10000000,
        PM_AM = 0x20000000,
        PM_FM = 0x40000000
    }

    /// <summary>
    /// Link state of a rig as OmniRig reports it.
    /// </summary>
    public enum RigStatusX
    {
        ST_NOTCONFIGURED = 0,
        ST_DISABLED = 1,
        ST_PORTBUSY = 2,
        ST_NOTRESPONDING = 3,
        ST_ONLINE = 4
    }

    /// <summary>
    /// One simulated rig. It answers at once and keeps whatever the program sets.
    /// </summary>
    public class RigX
    {
        private int freq = 14200000;
        private RigParamX mode = RigParamX.PM_SSB_U;
        private RigParamX tx = RigParamX.PM_RX;
        public RigStatusX Status = RigStatusX.ST_ONLINE;

        private readonly string file;
        private DateTime fileTime = DateTime.MinValue;

        public RigX(string fileVariable)
        {
            file = Environment.GetEnvironmentVariable(fileVariable);
        }

        public int Freq
        {
            get { Read(); return freq; }
            set { Read(); freq = value; Write(); }
        }

        public RigParamX Mode
        {
            get { Read(); return mode; }
            set { Read(); mode = value; Write(); }
        }

        public RigParamX Tx
        {
            get { Read(); return tx; }
            set { Read(); tx = value; Write(); }
        }

        // Takes the file's values when someone else changed it since it was last read or written.
        private void Read()
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file) || File.GetLastWriteTimeUtc(file) == fileTime)
            {
                return;
            }
            fileTime = File.GetLastWriteTimeUtc(file);
            string[] parts = File.ReadAllText(file).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length > 0)
            {
                int.TryParse(parts[0], out freq);
            }
            if (parts.Length > 1)
            {
                Enum.TryParse("PM_" + parts[1].ToUpper(), out mode);
            }
            if (parts.Length > 2)
            {
                Enum.TryParse("PM_" + parts[2].ToUpper(), out tx);
            }
        }

        private void Write()
        {
            if (string.IsNullOrEmpty(file))
            {
                return;
            }
            File.WriteAllText(file, freq + " " + mode.ToString().Substring(3) + " " + tx.ToString().Substring(3) + "\n");
            fileTime = File.GetLastWriteTimeUtc(file);
        }

        // Commands of the rig's own (CAT) language, as handed to it, in order.
        public readonly System.Collections.Generic.List<string> CustomCommands = new System.Collections.Generic.List<string>();

        public string StatusStr
        {
            get { return Status == RigStatusX.ST_ONLINE ? "On-line" : "Rig is not on-line"; }
        }

        public void SendCustomCommand(object Command, int ReplyLength, object ReplyEnd)
        {
            CustomCommands.Add((string)Command);
        }
    }

    /// <summary>
    /// The server object. Like the COM server, every instance talks to the same two rigs, so the
    /// rig state lives on after the program lets go of one instance and makes another.
    /// </summary>
    public class OmniRigX
    {
        private static readonly RigX rig1 = new RigX("OMNIRIGX_FILE1");
        private static readonly RigX rig2 = new RigX("OMNIRIGX_FILE2");

        public RigX Rig1
        {
            get { return rig1; }
        }

        public RigX Rig2
        {
            get { return rig2; }
        }
    }
}
