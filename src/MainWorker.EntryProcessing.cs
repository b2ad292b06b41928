/*
 * Holds the shared helpers the main logging form calls for input checks, saving the Access log
 * file, keyboard shortcuts, and work done after each logged contact. After a contact is entered,
 * PostEnterProcessing and the per-service upload methods read the last record in QSOList.QSOlist,
 * so that record must already be appended when they run. The save path is a pair of calls:
 * SaveRenameProcedureStart closes the live connection and hands back a temp path, and
 * SaveRenameProcedureEnd swaps that temp file over the primary file and reopens it. Remote
 * settings text is downloaded once into WebsiteStoredSettings and then read from there. The notes
 * list, the mode list and the Discord band tracker are shared static state that several methods
 * update.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Http;
using System.Threading;
using System.Resources;


namespace ZalleDor
{
    partial class MainWorker
    {
        /// <summary>
        /// Returns true for a string of four or more characters whose first two characters are not
        /// digits and whose third and fourth are, so "FN31" and "FN31pr" pass while "12AB" and
        /// "FN3" fail; characters after the fourth are never checked. An empty string passes only
        /// when ZeroLengthOK is set. On failure with DisplayMessage it beeps, shows a prompt and
        /// moves focus back to c when one is given.
        /// </summary>
        public static bool CheckIfValidGrid(string s, bool DisplayMessage, bool ZeroLengthOK = false, Control c = null)
        {
            if (ZeroLengthOK && s.Length == 0)
            {
                return true;
            }

            bool valid = false;
            // Strings of three characters or fewer skip this block and keep valid false, so they
            // always fail.
            if (s.Length > 3)
            {
                valid = true;
                int ign;
                bool isnum3 = Int32.TryParse(s.Substring(2, 1), out ign);
                bool isnum4 = Int32.TryParse(s.Substring(3, 1), out ign);
                if (!isnum3 || !isnum4)
                {
                    valid = false;
                }
                bool isnum1 = Int32.TryParse(s.Substring(0, 1), out ign);
                bool isnum2 = Int32.TryParse(s.Substring(1, 1), out ign);
                if (isnum1 || isnum2)
                {
                    valid = false;
                }
            }
            if (!valid)
            {
                if (DisplayMessage)
                {
                    if (DisplayMessage)
                    {
                        System.Media.SystemSounds.Beep.Play();
                        MessageBox.Show("Please enter a valid grid square in the grid field or leave this field blank.", "Invalid Grid", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        if (c != null)
                        {
                            c.Focus();
                        }
                    }
                }
            }
            return valid;
        }

        /// <summary>
        /// Lowercases the whole path and replaces ".mdb" with ".tmp", so "C:\Logs\My.mdb" becomes
        /// "c:\logs\my.tmp", and returns that path. A path without ".mdb" gets a message and an
        /// empty return, which callers must check before writing. The live connection is closed
        /// first so the primary file is no longer held open.
        /// </summary>
        public static string SaveRenameProcedureStart(string PrimaryFile)
        {
            if (PrimaryFile.ToLower().IndexOf(".mdb") > -1)
            {
                AccessDatabaseManager.CloseMDBConnection();
                string TempFile = PrimaryFile.ToLower().Replace(".mdb", ".tmp");
                AccessDatabaseManager.OpenAccessPersistentConnection(TempFile);
                if (ApplicationPath.FileExists(TempFile))
                {
                    ApplicationPath.DeleteFile(TempFile);
                }
                if (TempFile.Length == 0)
                {
                    MessageBox.Show("Unable to create temp file for:\r\n\r\n" + PrimaryFile, "Unable to Create Temp File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                return TempFile;
            }
            else
            {
                MessageBox.Show("Unable to create temp file because no .mdb extension was found for:\r\n\r\n" + PrimaryFile, "Unable to Create Temp File", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return "";
            }

        }

        /// <summary>
        /// Finishes the swap that SaveRenameProcedureStart began. The connection is closed so both
        /// files can be deleted and renamed, the primary file is removed, the temp file is renamed
        /// into its place under the caller's original casing, and the primary file is reopened.
        /// </summary>
        public static void SaveRenameProcedureEnd(string PrimaryFile)
        {
            try
            {
                AccessDatabaseManager.CloseMDBConnection();
                if (PrimaryFile.ToLower().IndexOf(".mdb") > -1)
                {
                    string TempFile = PrimaryFile.ToLower().Replace(".mdb", ".tmp");
                    if (ApplicationPath.FileExists(PrimaryFile))
                    {
                        ApplicationPath.DeleteFile(PrimaryFile);
                    }

                    ApplicationPath.RenameFile(TempFile, PrimaryFile);
                }

                AccessDatabaseManager.OpenAccessPersistentConnection(PrimaryFile);
            }
            catch (Exception ex)
            {
                AccessDatabaseManager.OpenAccessPersistentConnection(PrimaryFile);
                MessageBox.Show("Rename procedure error.\r\n\r\n" + ex.Message, "Rename Procedure Error", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        public static void SaveLogBackgroundThread()
        {
            Thread oThread = new Thread(new ThreadStart(SaveLogBackground));
            oThread.IsBackground = true; // background so it ends without closing process
            oThread.Start();
        }

        /// <summary>
        /// Writes every record held in memory through AddRecord, passing 1 as the second argument,
        /// and then closes the connection. It runs on the thread that SaveLogBackgroundThread
        /// starts, so the caller does not wait for the loop.
        /// </summary>
        private static void SaveLogBackground()
        {
            // A copy is written, so contacts the form adds meanwhile cannot end the loop.
            VariablesQSORecord[] records;
            lock (QSOList.QSOlist)
            {
                records = QSOList.QSOlist.ToArray();
            }
            foreach (VariablesQSORecord o in records)
            {
                AddRecord(o, 1);
            }
            AccessDatabaseManager.CloseMDBConnection();
        }

        /// <summary>
        /// Downloads the remote settings text only while the cache is empty. On failure the cache
        /// is set to "ERROR", which is not empty, so later calls do not download again unless
        /// something clears WebsiteStoredSettings.
        /// </summary>
        public static void RetrieveWebsiteStoredSettings(bool ShowErrorMessage = true)
        {
            try
            {
                if (WebsiteStoredSettings.Length == 0)
                {
                    WebsiteStoredSettings = WebData.GetWebDataString("http://www.contactlog.example/settings/settings.txt", "ISO-8859-1", false, 200000, false, "");
                }
            }
            catch (Exception ex)
            {
                if (ShowErrorMessage)
                {
                    MessageBox.Show(ex.Message, "Error Retrieving Website Settings Data.", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                WebsiteStoredSettings = "ERROR";
            }
        }

        /// <summary>
        /// Loads the cache on first use, then pulls the value of one XML tag out of it. A missing
        /// or empty tag, an empty cache or any exception all return DefaultValue, so callers always
        /// get a usable string.
        /// </summary>
        public static string RetrieveWebsiteSettingsFunction(string XMLTag, string DefaultValue = "")
        {
            try
            {
                if (WebsiteStoredSettings.Length == 0)
                {
                    RetrieveWebsiteStoredSettings();
                }
                if (WebsiteStoredSettings.Length > 0)
                {
                    string s = StringFunctions.ParseFieldInXMLRecord(WebsiteStoredSettings, XMLTag);
                    if (s.Length > 0)
                    {
                        return s;
                    }
                    else
                    {
                        return DefaultValue;
                    }
                }
                else
                 {
                    return DefaultValue;
                }
            }
            catch 
            {
            }
            return DefaultValue;
        
        }

        /// <summary>
        /// Formats 10 under the current culture with three decimals. The number is too small for a
        /// thousands separator, so a comma can only be the decimal mark: "10.000" clears
        /// NumberCommaForDecimal and "10,000" sets it.
        /// </summary>
        public static void CheckCountryNumberFormat()
        {

            double num = 10;

            if (num.ToString("N3").IndexOf(",") > -1)
            {
                NumberCommaForDecimal = true;
            }
            else
            {
                NumberCommaForDecimal = false;
            }
        }

        /// <summary>
        /// Opens a non-modal frequency form owned by o and bound to t. This method only reads
        /// DisplayingFrequencyForm, and while that flag is true no second form is opened.
        /// </summary>
        public static void DisplayFreqChangeForm(Form o, TextBox t)
        {
            if (!DisplayingFrequencyForm)
            {
                frmFrequencyChange f = new frmFrequencyChange(t);
                f.Owner = o;
                f.Show();
            }
        }

        /// <summary>
        /// Lets the operator type a frequency into the call field to retune the rig. It returns
        /// true only when the text was taken as a frequency and sent, and the field has been
        /// cleared.
        /// </summary>
        public static bool ChangeFrequencyFromCallField(TextBox t)
        {
            try
            {
                // If anything is left after the numbers are stripped, the text is read as a
                // callsign and not a frequency.
                if (StringFunctions.StripNumbersFromString(t.Text, false, false, false).Length > 0)
                {
                    return false;
                }

                double d = 28.475;
                if (RigInterface.PollingRig && t.TextLength > 0 && double.TryParse(t.Text, out d))
                {
                    // Values above 1799 are read as kilohertz and anything lower as megahertz, so
                    // 14074 becomes 14.074 and 7.074 is used as it is.
                    if (d > 1799)
                    {
                        d = d / 1000; // switch kilohertz to MHz
                    }
                    if (RigInterface.PollingRig)
                    {
                        RigInterface.ChangeFrequency(d, true, false);
                    }
                    t.Text = "";
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Runs after a contact is logged and works on the last record in QSOList.QSOlist. It does
        /// nothing when the list is empty. Every step sits in one try block that swallows
        /// exceptions, so a failure in any step silently skips all the steps after it.
        /// </summary>
        public static void PostEnterProcessing(Form frm, TextBox txtCall, TextBox txtFrequency)
        {
            try
            {
                if (QSOList.QSOlist.Count > 0)
                {
                    N3FJPTCP.EnterEvent();

                    // When duplicates are blocked, the spot for the call just logged is dropped.
                    // If the frequency does not parse, 0 is passed.
                    if (DXFiltering.BlockDuplicates)
                    {
                        double d = 0;
                        double.TryParse(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldFrequency, out d);
                        DXFiltering.RemoveSpotFromList(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCall, d);
                    }

                    // With Tab-sends-message on, the F3 message goes out after logging, through
                    // PhoneWaves for phone modes and through CW.SendBuffer in CW mode.
                    if (CW.GoAuto && RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                    {
                        Label l = new Label();
                        PhoneWaves.ProcessPHFKeys("F3", frm, l); // just pass an unused lbl var
                    }
                    if (CW.GoAuto && Variables.currentMode == "CW")
                    {
                        // but if keying mode is Radio Interface then allow it through either way 
                        if (CW.KeyingOption > 0 || (CW.F3String.Length > 2 && CW.F3String.Substring(0, 3) == "RI:"))
                        {
                            Label l = new Label();
                            CW.SendBuffer(CW.F3String, l);
                        }
                    }

                    if (DXFiltering.JumpToNextDXSpotOnEntry)
                    {
                        DXFiltering.JumpToNextSpot(frm, txtCall, txtFrequency);
                    }

                    OnCompletedEnter();

                    // The call has now been worked, so its notes entry is removed.
                    DeleteNotesListItem(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCall);

                    // Only when the rig interface is meant to return the frequency does a logged
                    // frequency that is 0 or does not parse produce a beep and a prompt to check
                    // the rig settings.
                    if (RigInterface.PollingRig && RigInterface.RigName != "None" && RigInterface.RigName != "Client API" && RigInterface.ReturnFrequency && !RigInterface.TemporarilyDisableRigInterface)
                    {
                        double d = 0;
                        double.TryParse(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldFrequency, out d);
                        if (d == 0)
                        {
                            N3FJPTCP.FormAction("<CMD><UPDATEDIALOGUE><VALUE>Please check rig interface (Settings > Rig Interface).  Frequency missing for last logged QSO.</VALUE></CMD>");
                            System.Media.SystemSounds.Beep.Play();
                        }
                    }

                    // Sets both coordinates back to -999 so that values from this contact's
                    // callbook lookup are not reused for the next call.
                    N3FJPTCP.LatFromCallbookLookup = -999;
                    N3FJPTCP.LongFromCallbookLookup = -999;

                    if (TelvalinExtensions.IsWorldMapActive)
                    {
                        TelvalinExtensions.worldMap.SetIcon(QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldCall, "blue-pin.png");
                    }

                    WSJTWorker.EnterEvent();

                }
            }
            catch
            { }
        }

        /// <summary>
        /// Runs the post-entry steps only when the last record carries this machine's host name in
        /// fldComputerName. Records written by other hosts are skipped, so their arrival does not
        /// send this station's messages or move its spot list.
        /// </summary>
        public static void PostEnterProcessingTCP(Form frm, TextBox txtCall, TextBox txtFrequency)
        {
            try
            {
                if (QSOList.QSOlist.Count > 0)
                {
                    if (QSOList.QSOlist[QSOList.QSOlist.Count - 1].fldComputerName == Dns.GetHostName())
                    {
                        PostEnterProcessing(frm, txtCall, txtFrequency);
                    }
                }
            }
            catch
            { }
        }

        public static double RobotCalculatedSecondsWorked(double SecondsMinimumBreak = 30)
        {
            return 0;
        }

        /// <summary>
        /// Checks the call field when the operator tabs out of it. Both checks write to
        /// lblDialogue, so an invalid-character warning replaces the digit warning. With
        /// Tab-sends-message on, it then sends the F2 message.
        /// </summary>
        public static void CallTab(Form frm, TextBox call, Label lblDialogue, Label lblPossibleDuplicates, Label lblSmallDialogue)
        {
            try
            {
                lblPossibleDuplicates.Text = DupeCheck.DupeCheckFromList(call.Text);
                if (lblPossibleDuplicates.Text.Length > 0)
                {
                    PlayDuplicateSound();
                }
                if (!CheckIf2ndOr3rdIsNumeric(call.Text))
                {
                    System.Media.SystemSounds.Beep.Play();
                    lblDialogue.Text = "The second or third Call character isn't numeric!";
                }
                if (CheckIfValidCharacters(call.Text).Length > 0)
                {
                    System.Media.SystemSounds.Beep.Play();
                    lblDialogue.Text = "This Call field character is invalid: " + CheckIfValidCharacters(call.Text);
                }
                if (CW.GoAuto && RigInterface.PH_CWorDig(Variables.currentMode) == "PH")
                {
                    PhoneWaves.ProcessPHFKeys("F2", frm, lblSmallDialogue);
                }
                // The CW send waits for at least two characters in the call field. It goes out
                // only when a keying option is set or the message starts with "RI:". The Length >
                // 2 test keeps Substring(0, 3) from throwing on short strings.
                if (CW.GoAuto && Variables.currentMode == "CW" && call.TextLength > 1)
                {
                    // but if keying mode is Radio Interface then allow it through either way 
                    if (CW.KeyingOption > 0 || (CW.F2String.Length > 2 && CW.F2String.Substring(0, 3) == "RI:"))
                    {
                        CW.SendBuffer(CW.F2String, lblSmallDialogue);
                    }
                }
            }
            catch
            { }
        }

        public static bool PreLogCheck(TextBox call, Label lblDialogue, Label lblPossibleDuplicates)
        {
            try
            {
                // A contact with this call on the current band and mode is a duplicate: it is
                // refused unless duplicates are allowed.
                string dupe = DupeCheck.DupeCheckFromList(call.Text.Trim());
                lblPossibleDuplicates.Text = dupe;
                if (dupe.Length > 0 && !AllowDuplicates)
                {
                    PlayDuplicateSound();
                    lblDialogue.Text = dupe;
                    return false;
                }
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Returns false only when neither the second nor the third character is a digit, so "W1AW"
        /// and "VE3ABC" pass and "KAAB" fails. Calls of three characters or fewer cannot fail, and
        /// any exception also returns true.
        /// </summary>
        public static bool CheckIf2ndOr3rdIsNumeric(string call)
        {
            try
            {
                if (call.Length > 2)
                {
                    int i = 0;
                    bool isnum1 = Int32.TryParse(call.Substring(1, 1), out i);
                    bool isnum2 = Int32.TryParse(call.Substring(2, 1), out i);
                    if (!isnum1 && !isnum2)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the first character outside '/', '0'-'9' and 'A'-'Z', or "" when every character
        /// is in those ranges, so "W1AW/P" gives "" and "w1aw" gives "w". The limits are exclusive:
        /// values strictly between '.' and ':' are '/' and the digits, and values strictly between
        /// '@' and '[' are the capitals.
        /// </summary>
        public static string CheckIfValidCharacters(string call)
        {
            try
            {
                if (call.Length > 0)
                {
                    for (int i = 0; i < call.Length; i++)
                    {
                        int ascii = StringFunctions.AsciiValueSingleCharacterString(call.Substring(i, 1));
                        if (ascii <= (int)'.' || ascii >= (int)':')
                        {
                            if (ascii <= (int)'@' || ascii >= (int)'[')
                            {
                                return call.Substring(i, 1);
                            }
                        }
                    }
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Rebuilds ModeList from the first comma-separated field of each line in ModeList.txt. The
        /// list is cleared only after the file has been read, so a missing file leaves the current
        /// list in place.
        /// </summary>
        public static void OpenModeList()
        {
            try
            {
                if (ApplicationPath.FileExists(userPathShared + @"\ModeList.txt"))
                {
                    List<string> TextList = FileFunctions.ReadAsciiFile(userPathShared + @"\ModeList.txt", true);
                    ModeList.Clear();
                    foreach (string line in TextList)
                    {
                        List<string> words = StringFunctions.ParseCommaDelimitedData(line);
                        ModeList.Add(words[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Opening ModeList.txt.", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Refills the combo box, sorted alphabetically, only when it holds fewer items than
        /// ModeList. A list with the same count but different entries is left alone.
        /// </summary>
        public static void CheckModeListComboBox(ComboBox c)
        {
            try
            {
                if (c.Items.Count < ModeList.Count)
                {
                    c.Items.Clear();
                    c.Items.AddRange(ModeList.OrderBy(d => d).ToArray());
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error Updating Mode Combobox", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Uploads only the newest record. Its index goes into LoTW.listToUpload, and
        /// ADIF.listToExport is pointed at that same list object, so the export sees the same
        /// single index. The record is written to LoTW.adi in the settings folder and signed from
        /// there. The throwaway ProgressBar and TextBox only take status output that is not shown.
        /// </summary>
        public static void UploadLoTWOnEntry()
        {
            try
            {
                if (LoTW.UploadOnEntry)
                {
                    LoTW.listToUpload.Clear();
                    LoTW.listToUpload.Add(QSOList.QSOlist.Count - 1);
                    ADIF.listToExport = LoTW.listToUpload;
                    ProgressBar p = new ProgressBar();
                    ADIF.ExportADIFFile(userPathSettings + "\\LoTW.adi", p, false, false);
                    TextBox t = new TextBox();
                    LoTW.SignRecordsWithTQSLSoftware(userPathSettings + "\\LoTW", LoTW.tQSLPath, LoTW.StationLocation, t);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to Upload to LoTW on Entry", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Queues only the index of the newest record and uploads it. The new TextBox takes status
        /// text that is not displayed.
        /// </summary>
        public static void UploadeQSLOnEntry()
        {
            try
            {
                if (eQSL.UploadOnEntry)
                {
                    eQSL.listToUpload.Clear();
                    eQSL.listToUpload.Add(QSOList.QSOlist.Count - 1);
                    eQSL.UploadEQSL(new TextBox(), "");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to Upload to eQSL on Entry", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Does the same for QRZ: the newest record's index is the only entry queued before the
        /// upload call.
        /// </summary>
        public static void UploadeQRZOnEntry()
        {
            try
            {
                if (QRZ.UploadOnEntry)
                {
                    QRZ.listToUpload.Clear();
                    QRZ.listToUpload.Add(QSOList.QSOlist.Count - 1);
                    QRZ.UploadQRZ(new TextBox(), "");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to Upload to QRZL on Entry", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Acts only once the log holds at least ten records. It walks back over the last ten
        /// indexes, so with 25 records it checks 24 down to 15. If any of them already carries
        /// ClubLog.ConfirmedBySymbol, the list is cleared and nothing is uploaded.
        /// </summary>
        public static void UploadClublogOnEntry(Label l)
        {
            try
            {
                if (QSOList.QSOlist.Count > 9 && ClubLog.UploadOnEntry)
                {
                    ClubLog.listToUpload.Clear();
                    for (int i = QSOList.QSOlist.Count - 1; i > QSOList.QSOlist.Count - 11; i--)
                    {
                        if (QSOList.QSOlist[i].fldQSLConfByS.IndexOf(ClubLog.ConfirmedBySymbol) == -1)
                        {
                            ClubLog.listToUpload.Add(i);
                        }
                        else
                        {
                            ClubLog.listToUpload.Clear();
                            return;
                        }
                    }
                    if (ClubLog.listToUpload.Count > 0)
                    {
                        ADIF.listToExport = ClubLog.listToUpload;
                        ProgressBar p = new ProgressBar();
                        ADIF.ExportADIFFile(userPathSettings + "\\ClubLog.adi", p, false, false);
                        // Lets the form process pending messages between writing the export file
                        // and starting the upload.
                        Application.DoEvents();
                        TextBox t = new TextBox();
                        Label lblClubLog = new Label();
                        ClubLog.Upload(userPathSettings + "\\ClubLog.adi", t, lblClubLog);
                        // Flagged so the Club Log file is reopened after the upload.
                        ClubLog.NeedToOpenLogFile = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Unable to Upload to Club Log on Entry", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Flips CW.GoAuto and reports the new state on l. CallTab and PostEnterProcessing read
        /// this flag to decide whether Tab and Enter send the F2 and F3 messages.
        /// </summary>
        public static void GoAutoCWToggle(Label l)
        {
            if (!CW.GoAuto)
            {
                CW.GoAuto = true;
                l.Text = "Tab sends msg (TSM) enabled!";
            }
            else
            {
                CW.GoAuto = false;
                l.Text = "Tab sends msg (TSM) disabled.";
            }
        }

        /// <summary>
        /// Returns true when a shortcut was handled here and false to let the caller go on with the
        /// key. Ctrl+Shift is tested before Ctrl alone because the Ctrl-only test also matches when
        /// Shift is held. A Ctrl+Shift key not handled here falls into the Ctrl block, so
        /// Ctrl+Shift+O still opens the shortcut list.
        /// </summary>
        public static bool KeyDownMainFormAdditionalCommands(Form f, object sender, KeyEventArgs e)
        {

            if (((Control.ModifierKeys & Keys.Control) != 0) && ((Control.ModifierKeys & Keys.Shift) != 0))
            {
                // "Next" is the name Keys.ToString gives for Page Down, because Keys.Next and
                // Keys.PageDown share a value; Page Up, whose name is "PageUp" or "Prior" by
                // runtime, is compared as a key. Holding Shift passes true to the tuning call, and
                // the Ctrl-only branch passes false.
                if (e.KeyCode.ToString() == "Up" || e.KeyCode.ToString() == "Down" || e.KeyCode.ToString() == "Left" || e.KeyCode.ToString() == "Right" || e.KeyCode == Keys.PageUp || e.KeyCode.ToString() == "Next")
                {
                    if (!RigInterface.EnableCtrlKeyTuning)
                    {
                        return false; // don't throw this back at form1, send through the additional q's
                    }
                    RigInterface.TuneVFOFromKeypress(e.KeyCode.ToString(), true);
                    return true;
                }

                if (e.KeyCode.ToString() == "A")
                {
                    // In CW mode with keying options 1 to 3, or while the tuning key is already
                    // down, this key drives CW.TuningKeyDown. Otherwise it switches the rig
                    // between transmit and receive, using TransmittingNowToggle to remember which
                    // way it went last.
                    if ((CW.KeyingOption > 0 && CW.KeyingOption < 4 && Variables.currentMode == "CW") || CW.TuningKeydownState == 1)
                    {
                        CW.TuningKeyDown();
                        return true;
                    }

                    if (!RigInterface.TransmittingNowToggle)
                    {
                        RigInterface.TransmittingNowToggle = true;
                        RigInterface.SetRigToTransmit(false);
                    }
                    else
                    {
                        RigInterface.TransmittingNowToggle = false;
                        RigInterface.SetRigToReceive(false);
                    }
                    return true;
                }

                if (e.KeyCode.ToString() == "H")
                {
                    // Posts a self-spot for the user's own call. numFrequency is in MHz and is
                    // multiplied up to kHz, so 14.074 is sent as "DX 14074.0 <call> QRV". When the
                    // frequency is 0 the user is asked for one, and a blank or unreadable answer
                    // sends nothing.
                    if ((telnetWorker.TelnetEnabled() && QSOList.QSOlist.Count > 0))
                    {
                        string call = Variables.userCall;
                        double freq = RigInterface.numFrequency * 1000;
                        if (freq == 0)
                        {
                            string s = "";
                            System.Media.SystemSounds.Beep.Play();
                            InputBox.Display("Frequency Required to Post DX Spot", "Please enter the DX Spot Frequency in Kilohertz.", ref s);
                            double.TryParse(s, out freq);
                        }
                        if (freq > 0)
                        {
                            string msg = "DX " + StringFunctions.CheckAndReformatForCommaInsteadOfDecimal(freq.ToString("f1")) + " " + call + " QRV\r\n";
                            telnetWorker.TelnetWrite(msg);
                            N3FJPTCP.FormAction("<CMD><UPDATEDIALOGUE><VALUE>" + msg.Replace("\r\n", "") + " sent!</VALUE></CMD>");
                        }
                    }
                    else if (!telnetWorker.TelnetEnabled())
                    {
                        MessageBox.Show("Please First Enable DX spotting by clicking Settings > DX Spotting > Configure.", "Please first enable DX Spotting", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                    // The key counts as handled even when no spot was sent, including when telnet
                    // is on but the log is empty.
                    return true;
                }

            }

            if ((Control.ModifierKeys & Keys.Control) != 0)
            {

                if (e.KeyCode.ToString() == "Up" || e.KeyCode.ToString() == "Down" || e.KeyCode.ToString() == "Left" || e.KeyCode.ToString() == "Right" || e.KeyCode == Keys.PageUp || e.KeyCode.ToString() == "Next")
                {
                    if (!RigInterface.EnableCtrlKeyTuning)
                    {
                        return false; // don't throw this back at form1, send through the additional q's
                    }
                    RigInterface.TuneVFOFromKeypress(e.KeyCode.ToString(), false);
                    return true;
                }

                // Ctrl+H adds the current call to the notes list and opens the notes form if it is
                // not already showing.
                if (e.KeyCode.ToString() == "H")
                {
                    AddNotesListItem();
                    if (!NotesListFormDisplaying)
                    {
                        frmNotesList f2 = new frmNotesList();
                        f2.Owner = f;
                        f2.Show();
                    }
                    return true;
                }

                // Ctrl+O and Ctrl+U act here but do not return early, so they reach the final
                // return false.
                if (e.KeyCode.ToString() == "O")
                {
                    DisplayShortcutListForm(f);
                }

                if (e.KeyCode.ToString() == "U")
                {
                    DXFiltering.PauseDXSpotsScrolling = !DXFiltering.PauseDXSpotsScrolling;
                    if (DXFiltering.PauseDXSpotsScrolling)
                    {
                        N3FJPTCP.FormAction("<CMD><UPDATEDIALOGUE><VALUE>DXSpots scrolling lists paused.  Press Ctrl + U to resume.</VALUE></CMD>");
                    }
                    else
                    {
                        N3FJPTCP.FormAction("<CMD><UPDATEDIALOGUE><VALUE>DXSpots scrolling will resume on receipt of next spot.</VALUE></CMD>");
                    }
                }
            }

            return false;

        }

        /// <summary>
        /// Startup work after the main form loads. The steps run in order inside one try block that
        /// swallows exceptions, so a failure stops everything after it without a message. The
        /// version check comes last and may open a modal dialog.
        /// </summary>
        public static void OnStartAfterLoad(Form f, Label lblDialogue, Label lblPossibleDuplicates, Label lblOperatingTime,
                Label lblBand, Label lblMode, Label lblRecentContacts)
        {
            try
            {
                if (Variables.OpStatusUpdateDiscord && BriverelFamily(Variables.userCall))
                {
                    SendDiscord("https://canary.discordapp.com/api/webhooks/WEBHOOK_ID/WEBHOOK_TOKEN", "---\r\n" + Variables.userCall + " On The Air!:  " + Variables.currentBand + ",   " + DateTime.Now.ToString("M/d/yy h:mm tt") + "\r\nFENVIDEX's Amateur Contact Log " + Constants.ProgramVersion, null);
                    // Records the band that was posted so BandChangeActions does not post the same
                    // band again.
                    LastDiscordBandSent = Variables.currentBand;
                }
                // The call-to-state list is refreshed and loaded when state spots are shown or
                // WSJT is enabled, since both use it.
                if (DXFiltering.DisplayUSAStatesDXSpots || WSJTWorker.WSJTEnabled)
                {
                    DXFiltering.CheckForNewCallStateList();
                    DXFiltering.LoadCallStateListFile();
                }
                lblDialogue.Text = "Ready to begin!";
                CheckForNewCountryList(lblDialogue);
                if (WSJTWorker.WSJTEnabled)
                {
                    WSJTWorker.StartListening(WSJTWorker.WSJTport, WSJTWorker.WSJTip);
                }
                // Reopens the world map and gray-line windows that were open when the main form
                // last closed. The longitude is negated before it is passed to WorldMap.
                if (Variables.WorldMapActiveOnForm1Close)
                {
                    TelvalinExtensions.worldMap = new WorldMap(f, Variables.userLatitude, Variables.userLongitude * -1);
                }
                if (Variables.GrayLineMapActiveOnForm1Close)
                {
                    SolarTerminatorForm solarForm = new SolarTerminatorForm(f);
                }
                CheckForNewVersion();

            }
            catch
            { }
        }
        
        /// <summary>
        /// Posts a band change only when the current band differs from the last one posted, so
        /// choosing the same band again sends nothing.
        /// </summary>
        public static void BandChangeActions()
        {
            if (Variables.OpStatusUpdateDiscord && BriverelFamily(Variables.userCall) && Variables.currentBand != LastDiscordBandSent)
            {
                SendDiscord("https://canary.discordapp.com/api/webhooks/WEBHOOK_ID/WEBHOOK_TOKEN", Variables.userCall + ":  " + Variables.currentBand + ",   " + DateTime.Now.ToString("h:mm tt"), null);
                LastDiscordBandSent = Variables.currentBand;
            }
        }

        /// <summary>
        /// ApplicationClosing is set before anything else is shut down, then the WSJT listener is
        /// stopped. When updates are on, the QRT status is posted last.
        /// </summary>
        public static void FinalClosingProcedures()
        {
            Variables.ApplicationClosing = true;
            WSJTWorker.StopListening();
            if (Variables.OpStatusUpdateDiscord && BriverelFamily(Variables.userCall))
            {
                SendDiscord("https://canary.discordapp.com/api/webhooks/WEBHOOK_ID/WEBHOOK_TOKEN", Variables.userCall + ":  QRT " + DateTime.Now.ToString("h:mm tt") + "\r\n---\r\n", null);
            }
        }

        /// <summary>
        /// Downloads the program list only when the server's last-updated value differs from the
        /// stored one. Each CRLF line holds name|version|size|file|MD5. The extension package's
        /// version is stored, and scanning stops at the program's own entry, so lines after it are
        /// not read.
        /// </summary>
        public static void CheckForNewVersion()
        {
            try
            {
                string url = "https://www.contactlog.example/downloads/ProgramList.txt";
                string lastchecked = WebData.DetermineWhenLastUpdated(url, "ISO-8859-1", false, "");
                if (Variables.LastProgramTableListCheckDate != lastchecked)
                {
                    Variables.LastProgramTableListCheckDate = lastchecked;
                    string programList = WebData.GetWebDataString(url, "ISO-8859-1", false, 20000, false, "");
                    string ver = "";
                    string FileName = "";
                    string MD5 = "";
                    string size = "";
                    foreach (string Line in programList.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                    {
                        string[] s = Line.Split(new char[] { '|' });
                        // A blank line splits into one empty field, fails both name tests and is
                        // passed over. A matched line with fewer than five fields throws, and that
                        // lands in the catch.
                        if (s[0].ToUpper() == "TELVALIN EXTENSIONS")
                        {
                            Variables.TelvalinExtensionsLatestVersion = s[1];
                        }

                        if (s[0].ToUpper() == "FENVIDEX's Amateur Contact Log".ToUpper())
                        {
                            FileName = s[3];
                            ver = s[1];
                            size = s[2];
                            MD5 = s[4];
                            break; // don't need any other product lookup values so break;
                        }

                    }

                    if (FileName.Length > 0)
                    {
                        // Offers the download only when VersionCompare returns -1 for the running
                        // version against the listed one, and the user has not asked to skip
                        // reminders for that version.
                        if (StringFunctions.VersionCompare(Constants.ProgramVersion, ver) == -1
                            && Variables.DontRemindForUpdateVersion != ver)
                        {
                            frmSetupDownloader f = new frmSetupDownloader(ver,FileName,size,MD5);
                            f.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception)
            {
                Variables.LastProgramTableListCheckDate = ""; // if there was a problem, allow this check to happen again
            }
        }


        public static void MinuteTick()
        {
        }

        /// <summary>
        /// A missing call defaults to the call field, and a missing frequency defaults to the rig
        /// frequency. Entries are stored as "call|frequency" and sorted, so the list is ordered by
        /// call. Each note is also added as a spot stamped with the current UTC time. An empty call
        /// adds nothing, and exceptions are swallowed.
        /// </summary>
        public static void AddNotesListItem(string call = "",string frequency = "")
        {
            try
            {
                if (call.Length == 0)
                {
                    call = CW.CallField;
                }

                if (frequency.Length == 0)
                {
                    frequency = RigInterface.strFrequency;
                }

                if (frequency.Length == 0) // will only apply if no rig interface - allows might notes list item to get frequency if spots are coming in
                {
                    // Searches backwards from the newest spot index so the latest frequency
                    // spotted for this call is used.
                    for (int i = DXFiltering.counterSpot; i > -1; i--)
                    {
                        if (DXFiltering.Call[i] == call)
                        {
                            frequency = DXFiltering.Frequency[i];
                            break;
                        }
                    }
                }

                if (call.Length > 0)
                {
                    NotesList.Add(call + "|" + frequency);
                    NotesList.Sort();
                    DXFiltering.AddDXSpotToArray(call, CountryList.DeterminePrefix(call), frequency, DateTime.UtcNow, "", "", "", "", "");
                    OnNoteUpdated();
                }

            }
            catch { }
        }

        /// <summary>
        /// Every entry whose text contains the call is removed, and the loop counts down so
        /// removals do not shift the indexes still to be checked. The list is sorted and
        /// OnNoteUpdated is raised even when the call is empty.
        /// </summary>
        public static void DeleteNotesListItem(string call = "")
        {
            try
            {
                if (call.Length > 0)
                {
                    for (int i = NotesList.Count - 1; i >= 0; i--)
                    {
                        if (NotesList[i].Contains(call))
                        {
                            NotesList.RemoveAt(i);
                        }
                    }
                }

                NotesList.Sort();

                OnNoteUpdated();
            }
            catch { }
        }

    }
}
