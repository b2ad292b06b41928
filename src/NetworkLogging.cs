/*
 * Settings and record conversion for logging over a network. With TCPNetworkLogging off the log
 * is a local (or file-share) database and nothing here touches the network. With it on, one PC is
 * the server that writes the log file and the others are clients (TCPNetworkClient); records
 * travel between them inside <XMLDATA> as one tag per field (<FLDCALL>K1ABC</FLDCALL>...), which
 * CreateStringRecord writes and CreateQSORecord reads back.
 */

// Some of Form1's files import this namespace; the other files that use NetworkLogging do not, so
// it is made visible to every file of the program here.
global using ZalleDor.NetworkLogg;

using System;
using System.Globalization;
using System.Net;
using System.Text;

namespace ZalleDor.NetworkLogg
{
    class NetworkLogging
    {
        /// <summary>
        /// True when contacts are shared by TCP rather than by a shared log file.
        /// </summary>
        public static bool TCPNetworkLogging = false;

        /// <summary>
        /// True on the PCs that send their contacts to the server; false on the server itself.
        /// </summary>
        public static bool TCPNetworkClient = false;

        #region Create String Record
        /// <summary>
        /// Values are HTML-encoded so that a "<" typed in a field cannot end a tag early; the
        /// primary key and points are written with the invariant culture so every PC reads them the
        /// same way.
        /// </summary>
        public static string CreateStringRecord(VariablesQSORecord qso)
        {
            StringBuilder sb = new StringBuilder();
            AddTag(sb, "FLDPRIMARYKEY", qso.fldPrimaryKey.ToString(CultureInfo.InvariantCulture));
            AddTag(sb, "FLDAGE", qso.fldAge);
            AddTag(sb, "FLDARCI", qso.fldARCI);
            AddTag(sb, "FLDBAND", qso.fldBand);
            AddTag(sb, "FLDCALL", qso.fldCall);
            AddTag(sb, "FLDCATEGORY", qso.fldCategory);
            AddTag(sb, "FLDCHECK", qso.fldCheck);
            AddTag(sb, "FLDCLASS", qso.fldClass);
            AddTag(sb, "FLDCOMMENTS", qso.fldComments);
            AddTag(sb, "FLDCOMPUTERNAME", qso.fldComputerName);
            AddTag(sb, "FLDCONTESTID", qso.fldContestID);
            AddTag(sb, "FLDCONTINENT", qso.fldContinent);
            AddTag(sb, "FLDCOUNTRYDXCC", qso.fldCountryDXCC);
            AddTag(sb, "FLDCOUNTRYWORKED", qso.fldCountryWorked);
            AddTag(sb, "FLDCOUNTYR", qso.fldCountyR);
            AddTag(sb, "FLDCOUNTYS", qso.fldCountyS);
            AddTag(sb, "FLDCQZONE", qso.fldCQZone);
            AddTag(sb, "FLDDATESTR", qso.fldDateStr);
            AddTag(sb, "FLDFISTS", qso.fldFists);
            AddTag(sb, "FLDFREQUENCY", qso.fldFrequency);
            AddTag(sb, "FLDFUTURE1", qso.fldFuture1);
            AddTag(sb, "FLDFUTURE2", qso.fldFuture2);
            AddTag(sb, "FLDGRIDR", qso.fldGridR);
            AddTag(sb, "FLDGRIDS", qso.fldGridS);
            AddTag(sb, "FLDIARUZONE", qso.fldIARUZone);
            AddTag(sb, "FLDINITIALS", qso.fldInitials);
            AddTag(sb, "FLDIOTA", qso.fldIOTA);
            AddTag(sb, "FLDITUZONE", qso.fldITUZone);
            AddTag(sb, "FLDLIGHTHOUSE", qso.fldLightHouse);
            AddTag(sb, "FLDMODE", qso.fldMode);
            AddTag(sb, "FLDMODECONTEST", qso.fldModeContest);
            AddTag(sb, "FLDNAMER", qso.fldNameR);
            AddTag(sb, "FLDNAMES", qso.fldNameS);
            AddTag(sb, "FLDOPERATOR", qso.fldOperator);
            AddTag(sb, "FLDOTHER1", qso.fldOther1);
            AddTag(sb, "FLDOTHER2", qso.fldOther2);
            AddTag(sb, "FLDOTHER3", qso.fldOther3);
            AddTag(sb, "FLDOTHER4", qso.fldOther4);
            AddTag(sb, "FLDOTHER5", qso.fldOther5);
            AddTag(sb, "FLDOTHER6", qso.fldOther6);
            AddTag(sb, "FLDOTHER7", qso.fldOther7);
            AddTag(sb, "FLDOTHER8", qso.fldOther8);
            AddTag(sb, "FLDPOINTS", qso.fldPoints.ToString(CultureInfo.InvariantCulture));
            AddTag(sb, "FLDPOWER", qso.fldPower);
            AddTag(sb, "FLDPRECEDENCE", qso.fldPrecedence);
            AddTag(sb, "FLDPREFIX", qso.fldPrefix);
            AddTag(sb, "FLDPROPMODE", qso.fldPropMode);
            AddTag(sb, "FLDQSLCONFBYR", qso.fldQSLConfByR);
            AddTag(sb, "FLDQSLCONFBYS", qso.fldQSLConfByS);
            AddTag(sb, "FLDQSLR", qso.fldQSLR);
            AddTag(sb, "FLDQSLS", qso.fldQSLS);
            AddTag(sb, "FLDQTHGROUP", qso.fldQTHGroup);
            AddTag(sb, "FLDRSTR", qso.fldRstR);
            AddTag(sb, "FLDRSTS", qso.fldRstS);
            AddTag(sb, "FLDSATNAME", qso.fldSatName);
            AddTag(sb, "FLDSECTION", qso.fldSection);
            AddTag(sb, "FLDSERIALNOR", qso.fldSerialNoR);
            AddTag(sb, "FLDSERIALNOS", qso.fldSerialNoS);
            AddTag(sb, "FLDSPC", qso.fldSPC);
            AddTag(sb, "FLDSPCNUM", qso.fldSPCNum);
            AddTag(sb, "FLDSTATE", qso.fldState);
            AddTag(sb, "FLDSTATION", qso.fldStation);
            AddTag(sb, "FLDTENTEN", qso.fldTenTen);
            AddTag(sb, "FLDTIMEOFFSTR", qso.fldTimeOffStr);
            AddTag(sb, "FLDTIMEONSTR", qso.fldTimeOnStr);
            AddTag(sb, "FLDTRANSMITTERID", qso.fldTransmitterID);
            return sb.ToString();
        }

        private static void AddTag(StringBuilder sb, string tag, string value)
        {
            sb.Append("<" + tag + ">" + WebUtility.HtmlEncode(value ?? "") + "</" + tag + ">");
        }
        #endregion

        #region Create QSO Record
        /// <summary>
        /// The reverse of CreateStringRecord. A missing tag leaves the field empty; a missing or
        /// unreadable key or points value becomes 0.
        /// </summary>
        public static VariablesQSORecord CreateQSORecord(string data)
        {
            VariablesQSORecord qso = new VariablesQSORecord();
            int.TryParse(ReadTag(data, "FLDPRIMARYKEY"), NumberStyles.Integer, CultureInfo.InvariantCulture, out qso.fldPrimaryKey);
            qso.fldAge = ReadTag(data, "FLDAGE");
            qso.fldARCI = ReadTag(data, "FLDARCI");
            qso.fldBand = ReadTag(data, "FLDBAND");
            qso.fldCall = ReadTag(data, "FLDCALL");
            qso.fldCategory = ReadTag(data, "FLDCATEGORY");
            qso.fldCheck = ReadTag(data, "FLDCHECK");
            qso.fldClass = ReadTag(data, "FLDCLASS");
            qso.fldComments = ReadTag(data, "FLDCOMMENTS");
            qso.fldComputerName = ReadTag(data, "FLDCOMPUTERNAME");
            qso.fldContestID = ReadTag(data, "FLDCONTESTID");
            qso.fldContinent = ReadTag(data, "FLDCONTINENT");
            qso.fldCountryDXCC = ReadTag(data, "FLDCOUNTRYDXCC");
            qso.fldCountryWorked = ReadTag(data, "FLDCOUNTRYWORKED");
            qso.fldCountyR = ReadTag(data, "FLDCOUNTYR");
            qso.fldCountyS = ReadTag(data, "FLDCOUNTYS");
            qso.fldCQZone = ReadTag(data, "FLDCQZONE");
            qso.fldDateStr = ReadTag(data, "FLDDATESTR");
            qso.fldFists = ReadTag(data, "FLDFISTS");
            qso.fldFrequency = ReadTag(data, "FLDFREQUENCY");
            qso.fldFuture1 = ReadTag(data, "FLDFUTURE1");
            qso.fldFuture2 = ReadTag(data, "FLDFUTURE2");
            qso.fldGridR = ReadTag(data, "FLDGRIDR");
            qso.fldGridS = ReadTag(data, "FLDGRIDS");
            qso.fldIARUZone = ReadTag(data, "FLDIARUZONE");
            qso.fldInitials = ReadTag(data, "FLDINITIALS");
            qso.fldIOTA = ReadTag(data, "FLDIOTA");
            qso.fldITUZone = ReadTag(data, "FLDITUZONE");
            qso.fldLightHouse = ReadTag(data, "FLDLIGHTHOUSE");
            qso.fldMode = ReadTag(data, "FLDMODE");
            qso.fldModeContest = ReadTag(data, "FLDMODECONTEST");
            qso.fldNameR = ReadTag(data, "FLDNAMER");
            qso.fldNameS = ReadTag(data, "FLDNAMES");
            qso.fldOperator = ReadTag(data, "FLDOPERATOR");
            qso.fldOther1 = ReadTag(data, "FLDOTHER1");
            qso.fldOther2 = ReadTag(data, "FLDOTHER2");
            qso.fldOther3 = ReadTag(data, "FLDOTHER3");
            qso.fldOther4 = ReadTag(data, "FLDOTHER4");
            qso.fldOther5 = ReadTag(data, "FLDOTHER5");
            qso.fldOther6 = ReadTag(data, "FLDOTHER6");
            qso.fldOther7 = ReadTag(data, "FLDOTHER7");
            qso.fldOther8 = ReadTag(data, "FLDOTHER8");
            double.TryParse(ReadTag(data, "FLDPOINTS"), NumberStyles.Float, CultureInfo.InvariantCulture, out qso.fldPoints);
            qso.fldPower = ReadTag(data, "FLDPOWER");
            qso.fldPrecedence = ReadTag(data, "FLDPRECEDENCE");
            qso.fldPrefix = ReadTag(data, "FLDPREFIX");
            qso.fldPropMode = ReadTag(data, "FLDPROPMODE");
            qso.fldQSLConfByR = ReadTag(data, "FLDQSLCONFBYR");
            qso.fldQSLConfByS = ReadTag(data, "FLDQSLCONFBYS");
            qso.fldQSLR = ReadTag(data, "FLDQSLR");
            qso.fldQSLS = ReadTag(data, "FLDQSLS");
            qso.fldQTHGroup = ReadTag(data, "FLDQTHGROUP");
            qso.fldRstR = ReadTag(data, "FLDRSTR");
            qso.fldRstS = ReadTag(data, "FLDRSTS");
            qso.fldSatName = ReadTag(data, "FLDSATNAME");
            qso.fldSection = ReadTag(data, "FLDSECTION");
            qso.fldSerialNoR = ReadTag(data, "FLDSERIALNOR");
            qso.fldSerialNoS = ReadTag(data, "FLDSERIALNOS");
            qso.fldSPC = ReadTag(data, "FLDSPC");
            qso.fldSPCNum = ReadTag(data, "FLDSPCNUM");
            qso.fldState = ReadTag(data, "FLDSTATE");
            qso.fldStation = ReadTag(data, "FLDSTATION");
            qso.fldTenTen = ReadTag(data, "FLDTENTEN");
            qso.fldTimeOffStr = ReadTag(data, "FLDTIMEOFFSTR");
            qso.fldTimeOnStr = ReadTag(data, "FLDTIMEONSTR");
            qso.fldTransmitterID = ReadTag(data, "FLDTRANSMITTERID");
            return qso;
        }

        /// <summary>
        /// Reads the text between <tag> and </tag>. The tags end in ">", so FLDSPC never matches
        /// inside FLDSPCNUM.
        /// </summary>
        private static string ReadTag(string data, string tag)
        {
            string open = "<" + tag + ">";
            int start = data.IndexOf(open, StringComparison.Ordinal);
            if (start == -1)
            {
                return "";
            }
            start += open.Length;
            int end = data.IndexOf("</" + tag + ">", start, StringComparison.Ordinal);
            if (end == -1)
            {
                return "";
            }
            return WebUtility.HtmlDecode(data.Substring(start, end - start));
        }
        #endregion

        #region Check File And Save Record
        /// <summary>
        /// Runs on the TCP server for a contact a station has sent: writes it to the log file and
        /// then checks the file's last key for that call, date and time against the record's key,
        /// as the local save does. "None" means the list already matches the file; otherwise the
        /// log has been reopened ("Open") or the newer rows read in ("Update") and the caller
        /// relists.
        /// </summary>
        public static string CheckFileAndSaveRecord(VariablesQSORecord qso)
        {
            MainWorker.AddRecord(qso, 0);

            int lastIndexNumber = MainWorker.DetermineLastIndexNumberEntered(MainWorker.userPathFile, qso.fldCall, qso.fldDateStr, qso.fldTimeOnStr);
            if (lastIndexNumber == qso.fldPrimaryKey)
            {
                return "None";
            }

            // A lower key in the file means the file and the list have drifted apart, so the whole
            // log is read again; a higher one means other rows were added and only those are read.
            if (lastIndexNumber < qso.fldPrimaryKey)
            {
                MainWorker.OpenLogFile(MainWorker.userPathFile);
                return "Open";
            }
            MainWorker.UpdateLogFile(MainWorker.userPathFile);
            return "Update";
        }
        #endregion
    }
}
