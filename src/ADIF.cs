/*
 * ADIF (Amateur Data Interchange Format) helpers. Holds the DXCC entity numbers read from
 * ADIFCnt.txt and turns country names into ADIF numbers and back; converts the log's dates
 * (yyyy/MM/dd), times (HH:mm[:ss]) and band names ("20", "70", "125", "6cm") to ADIF's
 * (20240501, 1234[56], 20m, 70cm, 1.25m, 6cm) and back; writes .adi files of the records whose
 * QSOList positions are in listToExport; and gives each new record its final check before it is
 * stored.
 * ADIFCnt.txt: one entity a line, "Number,Name[,Other name...]", e.g. "291,USA,United States".
 * The first name is the one given back for a number; every name finds the number.
 * SubModeList.txt: one pair a line, "SUBMODE,MODE", e.g. "USB,SSB".
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    internal class ADIF
    {
        #region Fields
        // Positions in QSOList.QSOlist of the records ExportADIFFile writes.
        public static List<int> listToExport = new List<int>();
        // Adds STATION_CALLSIGN (the user's call) to every exported record.
        public static bool AddStationCallsign = false;

        private static Dictionary<string, string> countryNameToNumber = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, string> countryNumberToName = new Dictionary<string, string>();
        #endregion

        #region DXCC Country Numbers
        /// <summary>
        /// Loads the ADIF DXCC entity list, replacing the one held. Lines with fewer than two
        /// fields are skipped.
        /// </summary>
        public static void OpenADIFCntListFile(string filePath)
        {
            try
            {
                List<string> lines = FileFunctions.ReadAsciiFile(filePath, true);
                countryNameToNumber.Clear();
                countryNumberToName.Clear();
                foreach (string line in lines)
                {
                    List<string> words = StringFunctions.ParseCommaDelimitedData(line);
                    if (words.Count < 2)
                    {
                        continue;
                    }
                    string number = words[0].Trim();
                    countryNumberToName[number] = words[1].Trim();
                    for (int i = 1; i < words.Count; i++)
                    {
                        countryNameToNumber[words[i].Trim()] = number;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error opening the ADIF country number file.\r\n\r\n" + filePath + "\r\n\r\n" + ex.Message, "Error Opening ADIFCnt.txt", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// The ADIF DXCC number of a country name, e.g. "Japan" gives "339"; "" when unknown.
        /// </summary>
        public static string DetermineADIFNumber(string countryName)
        {
            string number;
            if (countryName != null && countryNameToNumber.TryGetValue(countryName.Trim(), out number))
            {
                return number;
            }
            return "";
        }

        /// <summary>
        /// The country name of an ADIF DXCC number, e.g. "339" gives "Japan"; "" when unknown.
        /// Leading zeros are ignored ("001" is Canada).
        /// </summary>
        public static string DetermineADIFCountryName(string adifNumber)
        {
            if (adifNumber == null)
            {
                return "";
            }
            string number = adifNumber.Trim().TrimStart('0');
            string name;
            if (countryNumberToName.TryGetValue(number, out name))
            {
                return name;
            }
            return "";
        }
        #endregion

        #region Date, Time, Band and County Formats
        /// <summary>
        /// "2024/05/01" gives "20240501".
        /// </summary>
        public static string ADIFDateFormat(string date)
        {
            if (date == null)
            {
                return "";
            }
            return date.Trim().Replace("/", "").Replace("-", "").Replace(".", "");
        }

        /// <summary>
        /// "12:34" gives "1234", "12:34:56" gives "123456".
        /// </summary>
        public static string ADIFTimeFormat(string time)
        {
            if (time == null)
            {
                return "";
            }
            return time.Trim().Replace(":", "");
        }

        /// <summary>
        /// "20240501" gives "2024/05/01"; text not of eight characters is returned unchanged.
        /// </summary>
        public static string RegularDateFormat(string adifDate)
        {
            string d = adifDate.Trim();
            if (d.Length != 8)
            {
                return d;
            }
            return d.Substring(0, 4) + "/" + d.Substring(4, 2) + "/" + d.Substring(6, 2);
        }

        /// <summary>
        /// "1234" gives "12:34", "123456" gives "12:34:56"; other text is returned unchanged.
        /// </summary>
        public static string RegularTimeFormat(string adifTime)
        {
            string t = adifTime.Trim();
            if (t.Length == 4)
            {
                return t.Substring(0, 2) + ":" + t.Substring(2, 2);
            }
            if (t.Length == 6)
            {
                return t.Substring(0, 2) + ":" + t.Substring(2, 2) + ":" + t.Substring(4, 2);
            }
            return t;
        }

        /// <summary>
        /// The log's band names are wavelengths without units: metres below 70 cm, centimetres
        /// from 70 cm up ("70", "33", "23", "13", "9", "3", and "6cm" to tell it from 6 m), "125"
        /// for 1.25 m. "20" gives "20m", "70" gives "70cm", "125" gives "1.25m". Bands ADIF has
        /// no name for ("SAT", "Other") give "".
        /// </summary>
        public static string BandFormatForExport(string band)
        {
            if (band == null)
            {
                return "";
            }
            string b = band.Trim().ToLower();
            switch (b)
            {
                case "125":
                    return "1.25m";
                case "70":
                case "33":
                case "23":
                case "13":
                case "9":
                case "3":
                    return b + "cm";
            }
            if (b.EndsWith("m"))
            {
                return b;
            }
            double wavelength;
            if (double.TryParse(b, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out wavelength))
            {
                return b + "m";
            }
            return "";
        }

        /// <summary>
        /// The reverse of BandFormatForExport: "20M" gives "20", "70cm" gives "70", "1.25m" gives
        /// "125", "6cm" stays "6cm". Bands the log has no short name for (millimetre bands,
        /// 1.25cm) are kept as ADIF writes them, in lower case.
        /// </summary>
        public static string BandFormatForImport(string adifBand)
        {
            string b = adifBand.Trim().ToLower();
            switch (b)
            {
                case "1.25m":
                    return "125";
                case "6cm":
                    return "6cm";
                case "70cm":
                case "33cm":
                case "23cm":
                case "13cm":
                case "9cm":
                case "3cm":
                    return b.Substring(0, b.Length - 2);
            }
            if (b.EndsWith("m") && !b.EndsWith("cm") && !b.EndsWith("mm"))
            {
                return b.Substring(0, b.Length - 1);
            }
            return b;
        }

        /// <summary>
        /// ADIF's CNTY form "state,county": ("TX", "Harris") gives "TX,Harris".
        /// </summary>
        public static string ProcessCountyForExport(string state, string county)
        {
            return state.Trim() + "," + county.Trim();
        }

        /// <summary>
        /// The county part of ADIF's "state,county" ("TX,Harris" gives "Harris"); the log keeps
        /// the state in its own field. Text without a comma is returned as it is.
        /// </summary>
        public static string ProcessCountyForImport(string county)
        {
            int comma = county.IndexOf(',');
            if (comma < 0)
            {
                return county.Trim();
            }
            return county.Substring(comma + 1).Trim();
        }
        #endregion

        #region Modes
        /// <summary>
        /// Fills SubModetoModeList.SubModeToModelist from SubModeList.txt in the shared folder,
        /// replacing what it held.
        /// </summary>
        public static void LoadSubModeList()
        {
            try
            {
                string filePath = MainWorker.userPathShared + "\\SubModeList.txt";
                if (ApplicationPath.FileExists(filePath))
                {
                    List<string> lines = FileFunctions.ReadAsciiFile(filePath, true);
                    SubModetoModeList.SubModeToModelist.Clear();
                    foreach (string line in lines)
                    {
                        List<string> words = StringFunctions.ParseCommaDelimitedData(line);
                        if (words.Count < 2)
                        {
                            continue;
                        }
                        SubModetoModeList.SubModeToModelist.Add(new SubModetoModeList { SubMode = words[0].Trim(), Mode = words[1].Trim() });
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Opening SubModeList.txt.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
        #endregion

        #region Final Check
        /// <summary>
        /// Runs on every record just before it is stored (entry, LoTW and eQSL downloads).
        /// Fields left unset become "", because the log's text columns are read back as strings;
        /// the ADIF DXCC number is filled from the country name when missing, and the country name
        /// from the number.
        /// </summary>
        public static void FinalCheckBeforeAdding(ref VariablesQSORecord qso)
        {
            qso.fldAge = qso.fldAge ?? "";
            qso.fldARCI = qso.fldARCI ?? "";
            qso.fldBand = qso.fldBand ?? "";
            qso.fldCall = qso.fldCall ?? "";
            qso.fldCategory = qso.fldCategory ?? "";
            qso.fldCheck = qso.fldCheck ?? "";
            qso.fldClass = qso.fldClass ?? "";
            qso.fldComments = qso.fldComments ?? "";
            qso.fldComputerName = qso.fldComputerName ?? "";
            qso.fldContestID = qso.fldContestID ?? "";
            qso.fldContinent = qso.fldContinent ?? "";
            qso.fldCountryDXCC = qso.fldCountryDXCC ?? "";
            qso.fldCountryWorked = qso.fldCountryWorked ?? "";
            qso.fldCountyR = qso.fldCountyR ?? "";
            qso.fldCountyS = qso.fldCountyS ?? "";
            qso.fldCQZone = qso.fldCQZone ?? "";
            qso.fldDateStr = qso.fldDateStr ?? "";
            qso.fldFists = qso.fldFists ?? "";
            qso.fldFrequency = qso.fldFrequency ?? "";
            qso.fldFuture1 = qso.fldFuture1 ?? "";
            qso.fldFuture2 = qso.fldFuture2 ?? "";
            qso.fldGridR = qso.fldGridR ?? "";
            qso.fldGridS = qso.fldGridS ?? "";
            qso.fldIARUZone = qso.fldIARUZone ?? "";
            qso.fldInitials = qso.fldInitials ?? "";
            qso.fldIOTA = qso.fldIOTA ?? "";
            qso.fldITUZone = qso.fldITUZone ?? "";
            qso.fldLightHouse = qso.fldLightHouse ?? "";
            qso.fldMode = qso.fldMode ?? "";
            qso.fldModeContest = qso.fldModeContest ?? "";
            qso.fldNameR = qso.fldNameR ?? "";
            qso.fldNameS = qso.fldNameS ?? "";
            qso.fldOperator = qso.fldOperator ?? "";
            qso.fldOther1 = qso.fldOther1 ?? "";
            qso.fldOther2 = qso.fldOther2 ?? "";
            qso.fldOther3 = qso.fldOther3 ?? "";
            qso.fldOther4 = qso.fldOther4 ?? "";
            qso.fldOther5 = qso.fldOther5 ?? "";
            qso.fldOther6 = qso.fldOther6 ?? "";
            qso.fldOther7 = qso.fldOther7 ?? "";
            qso.fldOther8 = qso.fldOther8 ?? "";
            qso.fldPower = qso.fldPower ?? "";
            qso.fldPrecedence = qso.fldPrecedence ?? "";
            qso.fldPrefix = qso.fldPrefix ?? "";
            qso.fldPropMode = qso.fldPropMode ?? "";
            qso.fldQSLConfByR = qso.fldQSLConfByR ?? "";
            qso.fldQSLConfByS = qso.fldQSLConfByS ?? "";
            qso.fldQSLR = qso.fldQSLR ?? "";
            qso.fldQSLS = qso.fldQSLS ?? "";
            qso.fldQTHGroup = qso.fldQTHGroup ?? "";
            qso.fldRstR = qso.fldRstR ?? "";
            qso.fldRstS = qso.fldRstS ?? "";
            qso.fldSatName = qso.fldSatName ?? "";
            qso.fldSection = qso.fldSection ?? "";
            qso.fldSerialNoR = qso.fldSerialNoR ?? "";
            qso.fldSerialNoS = qso.fldSerialNoS ?? "";
            qso.fldSPC = qso.fldSPC ?? "";
            qso.fldSPCNum = qso.fldSPCNum ?? "";
            qso.fldState = qso.fldState ?? "";
            qso.fldStation = qso.fldStation ?? "";
            qso.fldTenTen = qso.fldTenTen ?? "";
            qso.fldTimeOffStr = qso.fldTimeOffStr ?? "";
            qso.fldTimeOnStr = qso.fldTimeOnStr ?? "";
            qso.fldTransmitterID = qso.fldTransmitterID ?? "";

            if (qso.fldCountryDXCC.Length == 0 && qso.fldCountryWorked.Length > 0)
            {
                qso.fldCountryDXCC = DetermineADIFNumber(qso.fldCountryWorked);
            }
            if (qso.fldCountryWorked.Length == 0 && qso.fldCountryDXCC.Length > 0)
            {
                qso.fldCountryWorked = DetermineADIFCountryName(qso.fldCountryDXCC);
            }
        }
        #endregion

        #region Export
        /// <summary>
        /// Writes the records at the positions in listToExport to fileName as ADIF: a header, then
        /// one line of &lt;FIELD:length&gt;value tags a record, closed by &lt;EOR&gt;. Empty fields are left
        /// out. ShowProgress moves p along as records are written (the File > Export menu); the
        /// uploads pass a bar that is not shown. Append adds the records to an existing file
        /// without a second header.
        /// </summary>
        public static void ExportADIFFile(string fileName, ProgressBar p, bool ShowProgress, bool Append)
        {
            try
            {
                if (SubModetoModeList.SubModeToModelist.Count == 0)
                {
                    LoadSubModeList();
                }

                StringBuilder adif = new StringBuilder();
                if (!Append || !ApplicationPath.FileExists(fileName))
                {
                    adif.Append("ADIF export from FENVIDEX's Amateur Contact Log\r\n");
                    adif.Append(Field("ADIF_VER", "3.1.4"));
                    adif.Append(Field("PROGRAMID", "FENVIDEX's Amateur Contact Log"));
                    adif.Append(Field("PROGRAMVERSION", Constants.ProgramVersion));
                    adif.Append(Field("CREATED_TIMESTAMP", DateTime.UtcNow.ToString("yyyyMMdd HHmmss")));
                    adif.Append("<EOH>\r\n");
                }

                if (ShowProgress)
                {
                    p.Maximum = listToExport.Count + 1;
                    p.Value = 0;
                    p.Visible = true;
                }

                foreach (int position in listToExport)
                {
                    adif.Append(RecordToADIF(QSOList.QSOlist[position]));
                    if (ShowProgress)
                    {
                        p.Value++;
                    }
                }

                if (Append)
                {
                    File.AppendAllText(fileName, adif.ToString());
                }
                else
                {
                    File.WriteAllText(fileName, adif.ToString());
                }

                if (ShowProgress)
                {
                    p.Visible = false;
                }
            }
            catch (Exception ex)
            {
                if (ShowProgress)
                {
                    p.Visible = false;
                }
                MessageBox.Show("Error writing the ADIF file.\r\n\r\n" + fileName + "\r\n\r\n" + ex.Message, "Error Exporting ADIF", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private static string RecordToADIF(VariablesQSORecord qso)
        {
            StringBuilder r = new StringBuilder();
            r.Append(Field("CALL", qso.fldCall));
            r.Append(Field("QSO_DATE", ADIFDateFormat(qso.fldDateStr)));
            r.Append(Field("TIME_ON", ADIFTimeFormat(qso.fldTimeOnStr)));
            r.Append(Field("TIME_OFF", ADIFTimeFormat(qso.fldTimeOffStr)));
            r.Append(Field("BAND", BandFormatForExport(qso.fldBand)));
            r.Append(ModeFields(qso.fldMode));
            if (qso.fldFrequency != null)
            {
                r.Append(Field("FREQ", qso.fldFrequency.Replace(",", ".")));
            }
            r.Append(Field("RST_SENT", qso.fldRstS));
            r.Append(Field("RST_RCVD", qso.fldRstR));
            r.Append(Field("NAME", qso.fldNameR));
            r.Append(Field("STATE", qso.fldState));
            if (!string.IsNullOrEmpty(qso.fldState) && !string.IsNullOrEmpty(qso.fldCountyR))
            {
                r.Append(Field("CNTY", ProcessCountyForExport(qso.fldState, qso.fldCountyR)));
            }
            r.Append(Field("COUNTRY", qso.fldCountryWorked));
            r.Append(Field("DXCC", qso.fldCountryDXCC));
            r.Append(Field("CONT", qso.fldContinent));
            r.Append(Field("CQZ", qso.fldCQZone));
            r.Append(Field("ITUZ", qso.fldITUZone));
            r.Append(Field("PFX", qso.fldPrefix));
            r.Append(Field("GRIDSQUARE", qso.fldGridR));
            r.Append(Field("IOTA", qso.fldIOTA));
            r.Append(Field("TEN_TEN", qso.fldTenTen));
            r.Append(Field("AGE", qso.fldAge));
            r.Append(Field("FISTS", qso.fldFists));
            r.Append(Field("COMMENT", qso.fldComments));
            r.Append(Field("QSL_SENT", qso.fldQSLS));
            r.Append(Field("QSL_RCVD", qso.fldQSLR));
            r.Append(Field("TX_PWR", qso.fldPower));
            r.Append(Field("PROP_MODE", qso.fldPropMode));
            r.Append(Field("SAT_NAME", qso.fldSatName));
            r.Append(Field("CONTEST_ID", qso.fldContestID));
            r.Append(Field("SRX_STRING", qso.fldSerialNoR));
            r.Append(Field("STX_STRING", qso.fldSerialNoS));
            r.Append(Field("PRECEDENCE", qso.fldPrecedence));
            r.Append(Field("CHECK", qso.fldCheck));
            r.Append(Field("CLASS", qso.fldClass));
            r.Append(Field("ARRL_SECT", qso.fldSection));
            r.Append(Field("OPERATOR", qso.fldOperator));
            if (AddStationCallsign)
            {
                r.Append(Field("STATION_CALLSIGN", Variables.userCall));
            }
            r.Append(Field("MY_GRIDSQUARE", qso.fldGridS));
            r.Append(Field("MY_STATE", qso.fldSPC));
            if (!string.IsNullOrEmpty(qso.fldSPC) && qso.fldSPC.Length == 2 && !string.IsNullOrEmpty(qso.fldCountyS))
            {
                r.Append(Field("MY_CNTY", ProcessCountyForExport(qso.fldSPC, qso.fldCountyS)));
            }

            // An Other field renamed by the user carries the ADIF name it was given (e.g. SIG_INFO
            // for the POTA template); under its default title it is not exported.
            string[] otherTitles = { Variables.UserOther1Title, Variables.UserOther2Title, Variables.UserOther3Title, Variables.UserOther4Title,
                Variables.UserOther5Title, Variables.UserOther6Title, Variables.UserOther7Title, Variables.UserOther8Title };
            string[] otherValues = { qso.fldOther1, qso.fldOther2, qso.fldOther3, qso.fldOther4, qso.fldOther5, qso.fldOther6, qso.fldOther7, qso.fldOther8 };
            for (int i = 0; i < otherTitles.Length; i++)
            {
                string defaultTitle = i == 0 ? "OTHER" : "OTHER" + (i + 1);
                if (!string.IsNullOrEmpty(otherTitles[i]) && otherTitles[i].ToUpper() != defaultTitle)
                {
                    r.Append(Field(otherTitles[i].Trim().Replace(' ', '_'), otherValues[i]));
                }
            }

            r.Append("<EOR>\r\n");
            return r.ToString();
        }

        /// <summary>
        /// A mode that SubModeList.txt names as a submode is written as its MODE plus SUBMODE
        /// (USB gives MODE SSB, SUBMODE USB); any other as MODE alone.
        /// </summary>
        private static string ModeFields(string mode)
        {
            if (string.IsNullOrEmpty(mode))
            {
                return "";
            }
            foreach (SubModetoModeList pair in SubModetoModeList.SubModeToModelist)
            {
                if (string.Equals(pair.SubMode, mode, StringComparison.OrdinalIgnoreCase))
                {
                    return Field("MODE", pair.Mode) + Field("SUBMODE", pair.SubMode);
                }
            }
            return Field("MODE", mode);
        }

        private static string Field(string name, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            return "<" + name + ":" + value.Length + ">" + value + " ";
        }
        #endregion

        #region Import
        /// <summary>
        /// Adds every record of the ADIF file fileName to the log (File > Import ADIF) and gives
        /// the number added. A record that cannot be read (no CALL, a field longer than the text
        /// left, a date or time in no ADIF form) is left out and described in skipped, so the
        /// others still go in.
        /// </summary>
        public static int ImportADIFFile(string fileName, List<string> skipped)
        {
            if (SubModetoModeList.SubModeToModelist.Count == 0)
            {
                LoadSubModeList();
            }
            string text = File.ReadAllText(fileName);
            // Text before the first tag is a header only when it ends with <EOH>; a file that starts
            // with a tag has none.
            int start = text.IndexOf("<EOH>", StringComparison.OrdinalIgnoreCase);
            start = start < 0 ? 0 : start + 5;

            int added = 0;
            int number = 0;
            while (true)
            {
                int end = text.IndexOf("<EOR>", start, StringComparison.OrdinalIgnoreCase);
                if (end < 0)
                {
                    break;
                }
                number++;
                string problem;
                VariablesQSORecord qso = ReadRecord(text.Substring(start, end - start), out problem);
                start = end + 5;
                if (qso == null)
                {
                    skipped.Add("Record " + number + ": " + problem);
                    continue;
                }
                FinalCheckBeforeAdding(ref qso);
                MainWorker.AddRecord(qso, 1);
                added++;
            }
            return added;
        }

        /// <summary>
        /// One record's &lt;FIELD:length[:type]&gt;value tags as a log record, or null with the reason
        /// in problem. Fields the log has no place for are passed over.
        /// </summary>
        public static VariablesQSORecord ReadRecord(string record, out string problem)
        {
            VariablesQSORecord qso = new VariablesQSORecord();
            string[] otherTitles = { Variables.UserOther1Title, Variables.UserOther2Title, Variables.UserOther3Title, Variables.UserOther4Title,
                Variables.UserOther5Title, Variables.UserOther6Title, Variables.UserOther7Title, Variables.UserOther8Title };
            string[] others = new string[8];
            int p = 0;
            while (true)
            {
                int open = record.IndexOf('<', p);
                if (open < 0)
                {
                    break;
                }
                int close = record.IndexOf('>', open);
                if (close < 0)
                {
                    problem = "a tag is not closed";
                    return null;
                }
                string[] tag = record.Substring(open + 1, close - open - 1).Split(':');
                int length;
                if (tag.Length < 2 || !int.TryParse(tag[1], out length) || length < 0)
                {
                    problem = "the tag <" + string.Join(":", tag) + "> has no length";
                    return null;
                }
                if (close + 1 + length > record.Length)
                {
                    problem = tag[0] + " is shorter than its length " + length;
                    return null;
                }
                string value = record.Substring(close + 1, length).Trim();
                p = close + 1 + length;

                switch (tag[0].Trim().ToUpper())
                {
                    case "CALL": qso.fldCall = value.ToUpper(); break;
                    case "QSO_DATE":
                        if (value.Length != 8 || !long.TryParse(value, out _))
                        {
                            problem = "QSO_DATE " + value + " is not YYYYMMDD";
                            return null;
                        }
                        qso.fldDateStr = RegularDateFormat(value);
                        break;
                    case "TIME_ON":
                    case "TIME_OFF":
                        if ((value.Length != 4 && value.Length != 6) || !int.TryParse(value, out _))
                        {
                            problem = tag[0].ToUpper() + " " + value + " is not HHMM or HHMMSS";
                            return null;
                        }
                        if (tag[0].Trim().ToUpper() == "TIME_ON")
                        {
                            qso.fldTimeOnStr = RegularTimeFormat(value);
                        }
                        else
                        {
                            qso.fldTimeOffStr = RegularTimeFormat(value);
                        }
                        break;
                    case "BAND": qso.fldBand = BandFormatForImport(value); break;
                    // SUBMODE is the log's mode whichever comes first, as ExportADIFFile writes
                    // the log's mode as SUBMODE.
                    case "MODE": if (string.IsNullOrEmpty(qso.fldMode)) { qso.fldMode = value; } break;
                    case "SUBMODE": qso.fldMode = value; break;
                    case "FREQ": qso.fldFrequency = value; break;
                    case "RST_SENT": qso.fldRstS = value; break;
                    case "RST_RCVD": qso.fldRstR = value; break;
                    case "NAME": qso.fldNameR = value; break;
                    case "STATE": qso.fldState = value; break;
                    case "CNTY": qso.fldCountyR = ProcessCountyForImport(value); break;
                    case "COUNTRY": qso.fldCountryWorked = value; break;
                    case "DXCC": qso.fldCountryDXCC = value; break;
                    case "CONT": qso.fldContinent = value; break;
                    case "CQZ": qso.fldCQZone = value; break;
                    case "ITUZ": qso.fldITUZone = value; break;
                    case "PFX": qso.fldPrefix = value; break;
                    case "GRIDSQUARE": qso.fldGridR = value; break;
                    case "IOTA": qso.fldIOTA = value; break;
                    case "TEN_TEN": qso.fldTenTen = value; break;
                    case "AGE": qso.fldAge = value; break;
                    case "FISTS": qso.fldFists = value; break;
                    case "COMMENT": qso.fldComments = value; break;
                    case "QSL_SENT": qso.fldQSLS = value; break;
                    case "QSL_RCVD": qso.fldQSLR = value; break;
                    case "TX_PWR": qso.fldPower = value; break;
                    case "PROP_MODE": qso.fldPropMode = value; break;
                    case "SAT_NAME": qso.fldSatName = value; break;
                    case "CONTEST_ID": qso.fldContestID = value; break;
                    case "SRX_STRING": qso.fldSerialNoR = value; break;
                    case "STX_STRING": qso.fldSerialNoS = value; break;
                    case "PRECEDENCE": qso.fldPrecedence = value; break;
                    case "CHECK": qso.fldCheck = value; break;
                    case "CLASS": qso.fldClass = value; break;
                    case "ARRL_SECT": qso.fldSection = value; break;
                    case "OPERATOR": qso.fldOperator = value; break;
                    case "MY_GRIDSQUARE": qso.fldGridS = value; break;
                    case "MY_STATE": qso.fldSPC = value; break;
                    case "MY_CNTY": qso.fldCountyS = ProcessCountyForImport(value); break;
                    default:
                        // A renamed Other field comes back under the ADIF name the export gave it.
                        for (int i = 0; i < otherTitles.Length; i++)
                        {
                            if (!string.IsNullOrEmpty(otherTitles[i]) && otherTitles[i].Trim().Replace(' ', '_').ToUpper() == tag[0].Trim().ToUpper())
                            {
                                others[i] = value;
                            }
                        }
                        break;
                }
            }
            if (string.IsNullOrEmpty(qso.fldCall))
            {
                problem = "no CALL";
                return null;
            }
            qso.fldOther1 = others[0]; qso.fldOther2 = others[1]; qso.fldOther3 = others[2]; qso.fldOther4 = others[3];
            qso.fldOther5 = others[4]; qso.fldOther6 = others[5]; qso.fldOther7 = others[6]; qso.fldOther8 = others[7];
            qso.fldModeContest = RigInterface.PH_CWorDig(qso.fldMode);
            problem = "";
            return qso;
        }
        #endregion
    }
}
