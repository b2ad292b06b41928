/*
 * Downloads a confirmation report from the LoTW server as ADIF text, parses it record by record,
 * and merges each record into the in-memory log in QSOList. A matching contact gets its
 * confirmation and location fields updated; an unmatched one is added as a new contact if the user
 * agrees once. DownloadLoTW fetches and validates the text, ProcessADIFImport splits it at <EOR>
 * tags, ProcessRecord parses each record's fields, and DetermineAddorUpdate matches, saves and
 * adds a row to the ListView. Settings and per-import flags are static and shared by every call:
 * DownloadLoTW resets the counters, and ProcessADIFImport resets the add prompt.
 * SignRecordsWithTQSLSoftware separately runs the external TQSL program on an ADIF file and echoes
 * its output to a text box.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Media;
using System.Speech.Synthesis;
using System.Web;

namespace ZalleDor
{
	/// <summary>
	/// Static-only class: every member is static, so its settings and import state are shared
	/// across all callers.
	/// </summary>
	class LoTW
	{
		public static string UserName = "";
		public static string Password = "";
		public static string StationLocation = "";
		public static string OwnCall = "";
		public static string tQSLPath = "";
		/// <summary>
		/// DownloadLoTW reads only its URL argument, not this field.
		/// </summary>
		public static string DownloadURL = "https://lotw.arrl.org/lotwuser/lotwreport.adi?login=";
		public static string LastDownloadDate = "1980/01/01";
		public static string LastDownloadDateAllSince = "1980/01/01";
		/// <summary>
		/// Set true once a downloaded contact is added to the log; this class never sets it back to
		/// false.
		/// </summary>
		public static bool NeedToOpenLogFile = false;
		/// <summary>
		/// Set false at the start of DownloadLoTW and true only when processing reaches its end;
		/// the early returns for a bad password or a missing EOF tag leave it false.
		/// </summary>
		public static bool ProcessCompleteResponse = false;
		/// <summary>
		/// When true, a response lacking &lt;APP_LOTW_EOF&gt; is treated as truncated and nothing
		/// in it is imported.
		/// </summary>
		public static bool RequireEOFDownloadTag = false;
		/// <summary>
		/// When true, SignRecordsWithTQSLSoftware passes the argument list without -d.
		/// </summary>
		public static bool ShowDateRangeMessageBox = false;
		public static bool ShowRawData = false;

		/// <summary>
		/// RecordCounter counts records parsed in the current download; IntervalRecordCounter
		/// throttles the count display to every fifth record.
		/// </summary>
		private static int RecordCounter = 0;
		private static int IntervalRecordCounter = 0;
		public static bool UploadOnEntry = false;
		/// <summary>
		/// When false, STATE and CNTY values are blanked unless the record's DXCC is one of the
		/// three codes checked in ProcessRecord.
		/// </summary>
		public static bool IncludeNonUSAStatesCounties = false;
		//make a list of record indexes to upload
		public static List<int> listToUpload = new List<int>();

		/// <summary>
		/// AskedAboutAdding limits the add prompt to once per import, and AddRecords holds the
		/// answer for every later unmatched record; ProcessADIFImport resets both.
		/// </summary>
		private static bool AddRecords = false;
		private static bool AskedAboutAdding = false;
		/// <summary>
		/// When true, downloaded grid, DXCC, country name, zones, state, county, IOTA, propagation
		/// mode and satellite name replace stored values; frequency is only ever filled when empty.
		/// </summary>
		public static bool OverwriteExistingData = false;
		public static bool UploadAfterDownload = false;
		/// <summary>
		/// Set at each download from the system number format; when true, FREQ values have '.'
		/// replaced by ','.
		/// </summary>
		public static bool CommaDecimalSeparator = false;

		/// <summary>
		/// Shows the sender's ReceivedHTML in a message box; the sender must be a Sourcer or the
		/// cast throws.
		/// </summary>
		private static void source_DownloadComplete(object sender, EventArgs e)
		{
			MessageBox.Show(((Sourcer)sender).ReceivedHTML);
		}

		/// <summary>
		/// Creates a Sourcer and attaches source_DownloadComplete to its DownloadComplete event
		/// before handing it the URL.
		/// </summary>
		private static void trySourcer(string URL)
		{
			Sourcer DataSource = new Sourcer();

			DataSource.DownloadComplete += new EventHandler(source_DownloadComplete);

			DataSource.SetURL(URL);

		}

		/// <summary>
		/// Fetches the report at URL, checks that it is a status report and, if
		/// RequireEOFDownloadTag is set, that it is complete, then imports it. Progress goes to t,
		/// the running count to count, and one row per record to l; the Application.DoEvents calls
		/// let the form repaint during the blocking work.
		/// </summary>
		public static void DownloadLoTW(TextBox t, TextBox count, ListView l, string URL, bool DisplayRawData)
		{
			CommaDecimalSeparator = StringFunctions.CheckIfCommaForDecimalFormat();

			// Reset per download so the displayed count starts from zero.
			RecordCounter = 0;
			IntervalRecordCounter = 0;
			ProcessCompleteResponse = false;

			t.AppendText("Retrieving records from LoTW.  Please wait for a response from the LoTW server...\r\n\r\n");
			l.Items.Clear();

			Stopwatch swLoTW = new Stopwatch();

			swLoTW.Start();

			// Blocking fetch decoded as ISO-8859-1; an empty result skips the import below.
			string sReceived = WebData.GetWebDataString(URL, "ISO-8859-1", true, 200000, false, "");

			// The report header text identifies a genuine status report. Without it the user is
			// warned, with a specific box for a bad password, and flow then goes on to the checks
			// below.
			if (!sReceived.ToUpper().Contains("ARRL LOGBOOK OF THE WORLD STATUS REPORT"))
			{
				t.AppendText("The LoTW Server didn't respond correctly.  The LoTW service may be down, or your user name and password aren't entered correctly.  After checking ARRL's LoTW page to verify LoTW is up and running, make sure that your user name and password are properly entered and that there aren't any leading or trailing spaces.\r\n\r\n" +
							  "If you continue to have trouble, please see this page for complete LoTW setup details:\r\n\r\n" +
							  "http://www.logsoftware.example/lotwhelp.html\r\n\r\n");
				Application.DoEvents();
				if (sReceived.IndexOf("Username/password incorrect") > -1)
				{
					MessageBox.Show("The LoTW Server reports that the user name / password combination is incorrect.  Please carefully type in your correct credentials, remembering they are case sensitive.  Only use letters and numbers for your password, no special characters.", "User Name / Password is Incorrect.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
				else
				{
					MessageBox.Show("The LoTW Server didn't respond correctly.  The LoTW service may be down, or your user name and password aren't entered correctly.  After checking ARRL's LoTW page to verify LoTW is up and running, make sure that your user name and password are properly entered and that there aren't any leading or trailing spaces.\r\n\r\n" +
							"If you continue to have trouble, please see this page for complete LoTW setup details:\r\n\r\n" +
							"http://www.logsoftware.example/lotwhelp.html", "Incorrect response from LoTW Server.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}

			// Covers the fetch only; the stopwatch is restarted before processing.
			double seconds = swLoTW.ElapsedMilliseconds / 1000;
			t.AppendText("LoTW Data received... (LoTW Server response time = " + seconds.ToString("n0") + " seconds).\r\n\r\n");

			if (DisplayRawData)
				t.AppendText(sReceived + "\r\n\r\n");

			Application.DoEvents();

			// A password failure ends the download here, before any processing, leaving
			// ProcessCompleteResponse false.
			if (sReceived.ToUpper().Contains("USERNAME/PASSWORD INCORRECT"))
			{
				t.AppendText("The user name / password combination you entered is incorrect.  Please note that the password entered here is NOT the password sent to US amateurs via post card, but rather your LoTW on line password.\r\n\r\n" +
							  "Please visit this link for more help and to request a password:   http://www.arrl.org/instructions\r\n\r\n");
				return;
			}

			// Without the end tag the data counts as truncated: the user may view the partial
			// text, but none of it is imported.
			if (RequireEOFDownloadTag && !sReceived.ToUpper().Contains("<APP_LOTW_EOF>"))
			{
				t.AppendText("LoTW data download did not complete properly.  When a download completes normally, it will include this tag:\r\n\r\n" +
						"<APP_LOTW_EOF>\r\n\r\n" +
						"If you continue to have trouble, try downloading a smaller number of records by entering a more recent date or wait until the LoTW server is less busy.\r\n\r\nAlternatively, you can deselect the Require EOF Tag check box and try again.\r\n\r\n" +
						"Processing aborted.\r\n\r\n");

				if (MessageBox.Show("LoTW data download did not complete properly.  When a download completes normally, it will include this tag:\r\n\r\n" +
						"<APP_LOTW_EOF>\r\n\r\n" +
						"If you continue to have trouble, try downloading a smaller number of records by entering " +
						"a more recent date or wait until the LoTW server is less busy." + "\r\n\r\n" +
						"Alternatively, you can deselect the Require EOF Tag check box and try again.\r\n\r\nWould you like to view the portion of the data that downloaded?",
						"Incomplete Download.", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					t.AppendText(sReceived + "\r\n\r\n");
				}
				return;
			}

			swLoTW.Reset();
			swLoTW.Start();
			t.AppendText("Complete download confirmed...\r\n\r\nProcessing...\r\n\r\n");
			Application.DoEvents();

			// Empty text is never handed to the parser.
			if (sReceived.Length != 0)
				ProcessADIFImport(sReceived, t, count, l);

			// Runs once processing is over, whether records were updated, added or ignored.
			AccessDatabaseManager.CloseMDBConnection();
			ProcessCompleteResponse = true;
			//  Ensure we have records before trying to access one.
			if (l.Items.Count > 0)
				l.Items[0].EnsureVisible();

			swLoTW.Stop();
		}

		/// <summary>
		/// Splits ADIFData into records. It skips any header through &lt;EOH&gt;, then repeatedly
		/// takes the text from the next '&lt;' up to the next &lt;EOR&gt; and hands it to
		/// ProcessRecord. Tags are found case-insensitively by searching an upper-cased copy. An
		/// exception from parsing, matching or saving stops all remaining records and is shown in a
		/// message box.
		/// </summary>
		private static void ProcessADIFImport(string ADIFData, TextBox t, TextBox count, ListView l)
		{
			//catch exceptions
			try                     
			{   // Process the import data
				// Reset per import so the user is asked about unmatched records only once for this
				// data.
				AskedAboutAdding = false;
				AddRecords = false;

				// Data with no <EOR> at all holds no records and is skipped entirely.
				int i = ADIFData.ToUpper().IndexOf("<EOR>");
				if (-1 < i)
				{
					//  Check for EOH
					bool endofdata = false;
					int end = 0;

					// With no header, parsing starts at 0; otherwise it starts just past the five
					// characters of <EOH>.
					int p = ADIFData.ToUpper().IndexOf("<EOH>");
					if (p < 0)
					{
						p = 0;
					}
					//  Get past the EOH tag if it exists.
					if (p > 0)
						p += (5);

					//  Main processing loop
					while (!endofdata)
					{
						// The next '<' at or after p opens the next record's first field.
						end = ADIFData.IndexOf("<", p);
						if (-1 == end)
						{   // done looking through data
							endofdata = true;
							// return when all done processing data (just in case there's an EOR but no data after it)
							return;
						}
						else
						{   // not done nor at end of data
							// look for EOR
							i = ADIFData.ToUpper().IndexOf("<EOR>", end);

							// Text after the last <EOR> is ignored.
							if (-1 == i)
							{   // no EOR found
								endofdata = true;
							}
							else
							{    // have EOR, process the record
								// The record excludes its <EOR> tag. The data is then cut to begin
								// one character past that tag's '<'. Example: for
								// "<CALL:4>W1AW<EOR><BAND...", end is 0, i is 12, and the data
								// becomes "EOR><BAND...", so the next '<' found is at 4.
								ProcessRecord(ADIFData.Substring(end, i - end), t, count, l);
								ADIFData = ADIFData.Substring(i + 1);
								p = 0;
							}
						}
					}  // end while
				}  // end if EOR found
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error importing LoTW ADIF data.\r\n\r\n" + ex.Message, "Error Importing Data", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}

		/// <summary>
		/// Parses one record's &lt;NAME:LENGTH&gt;value fields into a new VariablesQSORecord. When
		/// no further tag is found, it passes the record and the QSLRDATE value to
		/// DetermineAddorUpdate. Names are case-insensitive and unknown names are skipped. Example:
		/// in "&lt;CALL:4&gt;W1AW&lt;BAND:3&gt;20M" the first pass reads CALL, length 4 and value
		/// W1AW, and the next '&lt;' search starts at 8, just after '&gt;'.
		/// </summary>
		private static void ProcessRecord(string record, TextBox t, TextBox count, ListView l)
		{
			//  Display counter

			RecordCounter++;
			IntervalRecordCounter++;
			// Updates the count box every fifth record, so it shows 5, then 10, then 15.
			if (IntervalRecordCounter > 4) // don't update static display count every time
			{                              // better for oldest of slow graphics adapters
				IntervalRecordCounter = 0;
				count.Text = "";
				count.AppendText("Download Records Processed = " + RecordCounter.ToString("N0"));
			}

			//  Get new instance of the record data structure so we don't have to clear the fields for each iteration of this loop
			VariablesQSORecord QSOinProcess = new VariablesQSORecord();

			var Exit = false;
			int StartPoint = 0;
			// QSLRDATE is kept outside the record object and passed to DetermineAddorUpdate on its
			// own.
			string QSLRDATE = "";

			while (!Exit)
			{
				int start;
				start = record.IndexOf("<", StartPoint);
				// No further tag means the record is complete; a '<' with no colon after it ends
				// the record the same way.
				if (-1 == start)
				{
					DetermineAddorUpdate(QSOinProcess, t, QSLRDATE, l);
					Exit = true;
					return;
				}

				int colon;
				colon = record.IndexOf(":", start);
				if (-1 == colon)
				{
					DetermineAddorUpdate(QSOinProcess, t, QSLRDATE, l);
					Exit = true;
					return;
				}

				string fieldName;
				fieldName = record.Substring(start + 1, colon - start - 1);
				string sNumber = "";

				int iContentLength = 0;
				string str = "";
				int k = 0;
				// Collects the digits right after the colon. The first non-digit, '>' or a type
				// separator ':', ends the length, so "<QSO_DATE:8:D>" gives 8.
				for (int iLoop = colon + 1; iLoop < record.Length; iLoop++)
				{       //  Find the length field
					str = record.Substring(iLoop, 1);
					if (!int.TryParse(str, out k))
						break;
					sNumber += str;
				}

				// A missing length leaves iContentLength at 0, which yields an empty value.
				int.TryParse(sNumber, out iContentLength);

				// The value starts after the tag's '>' and runs for the stated length, and the
				// next tag search begins there. A length running past the record's end throws,
				// which aborts the import in ProcessADIFImport.
				StartPoint = record.IndexOf(">", colon) + 1;
				string fieldContent = record.Substring(StartPoint, iContentLength);

				fieldName = fieldName.ToUpper();

				switch (fieldName)
				{
					case "CALL":
						QSOinProcess.fldCall = fieldContent;				
						break;
					case "BAND":
						QSOinProcess.fldBand = ADIF.BandFormatForImport(fieldContent);
						break;
					case "MODE":
						// MODE only fills an empty mode, so a SUBMODE value is kept even when MODE
						// arrives after it.
						if (QSOinProcess.fldMode == null || QSOinProcess.fldMode.Length == 0)
							QSOinProcess.fldMode = fieldContent;
						break;
					case "SUBMODE":  // If submode data is still arriving from LOTW, it will take priority over MODE.  
						QSOinProcess.fldMode = fieldContent;
						break;
					case "QSO_DATE":
						QSOinProcess.fldDateStr = fieldContent;
						if (QSOinProcess.fldDateStr != null && QSOinProcess.fldDateStr.Length > 0)
							QSOinProcess.fldDateStr = ADIF.RegularDateFormat(QSOinProcess.fldDateStr);
						break;
					case "TIME_ON":
						QSOinProcess.fldTimeOnStr = fieldContent;
						if (QSOinProcess.fldTimeOnStr != null && QSOinProcess.fldTimeOnStr.Length > 0)
							QSOinProcess.fldTimeOnStr = ADIF.RegularTimeFormat(QSOinProcess.fldTimeOnStr);
						break;
					case "RST_SENT":
						QSOinProcess.fldRstS = fieldContent;
						break;
					case "QSL_RCVD":
						QSOinProcess.fldQSLR = fieldContent;
						break;
					case "QSLRDATE":
						// Normalized the same way as QSO_DATE.
						QSLRDATE = fieldContent;
						if (QSLRDATE != null && QSLRDATE.Length > 0)
							QSLRDATE = ADIF.RegularDateFormat(QSLRDATE);
						break;
					case "DXCC":
						QSOinProcess.fldCountryDXCC = fieldContent;
						break;
					case "CQZ":
						QSOinProcess.fldCQZone = fieldContent;
						break;
					case "ITUZ":
						QSOinProcess.fldITUZone = fieldContent;
						break;
					case "GRIDSQUARE":
						QSOinProcess.fldGridR = fieldContent;
						break;
					case "STATE":
						// The value is kept when IncludeNonUSAStatesCounties is set or the DXCC
						// matches one of three codes. Only a DXCC field that appeared earlier in
						// this record counts; otherwise fldCountryDXCC is still unset here.
						if (!IncludeNonUSAStatesCounties && QSOinProcess.fldCountryDXCC != "291" && QSOinProcess.fldCountryDXCC != "6" && QSOinProcess.fldCountryDXCC != "110")
							fieldContent = "";
						QSOinProcess.fldState = fieldContent;
						break;
					case "CNTY":
						if (!IncludeNonUSAStatesCounties && QSOinProcess.fldCountryDXCC != "291" && QSOinProcess.fldCountryDXCC != "6" && QSOinProcess.fldCountryDXCC != "110")
							fieldContent = "";
						QSOinProcess.fldCountyR = fieldContent;
						break;
					case "IOTA":
						QSOinProcess.fldIOTA = fieldContent;
						break;
					case "PROP_MODE":
						QSOinProcess.fldPropMode = fieldContent;
						break;
					case "SAT_NAME":
						QSOinProcess.fldSatName = fieldContent;
						break;
					case "FREQ":
						//  If we are in a country that uses the comma as a decimal separator, convert the point LoTW has sent.
						if (CommaDecimalSeparator)
							fieldContent = fieldContent.Replace(".", ",");

						QSOinProcess.fldFrequency = fieldContent;
						break;
				}
			}
		}

		/// <summary>
		/// Looks in QSOList for a contact with the same call, date and band, and the same first
		/// five characters of time on; the stored time must be longer than four characters. On a
		/// match, it marks the contact as sent via LoTW, records any confirmation, fills in
		/// location fields, and saves the contact only if something changed. With no match, it may
		/// add the download as a new contact. Either way, it adds a ListView row built from the
		/// downloaded record.
		/// </summary>
		private static void DetermineAddorUpdate(VariablesQSORecord qso, TextBox t, string qslRdate, ListView l)
		{
			var matchedRecord = QSOList.QSOlist.Find(c => (c.fldCall == qso.fldCall) &&
													 (c.fldDateStr == qso.fldDateStr) &&
													 (c.fldTimeOnStr.Length > 4) &&
													 (c.fldTimeOnStr.Substring(0, 5) == (qso.fldTimeOnStr.Substring(0, 5))) &&
													   (c.fldBand == qso.fldBand));

			if (matchedRecord != null)
			{
				Boolean fieldHasBeenModified = false;
				// Add the QSLS::L if it doesn't exist.
				if (matchedRecord.fldQSLS != "Y")
				{
					matchedRecord.fldQSLS = "Y";
					fieldHasBeenModified = true;
				}
				// 'L' is appended only once: "E" becomes "EL", and "EL" stays as it is.
				if (matchedRecord.fldQSLConfByS.IndexOf("L") == -1)
				{
					matchedRecord.fldQSLConfByS += "L";
					fieldHasBeenModified = true;
				}

				// Check whether QSLR or Grid need to be updated.
				// Update the qsl received status (and date) only if the record has been updated.
				if (matchedRecord.fldQSLR != "Y" && qso.fldQSLR == "Y")
				{
					matchedRecord.fldQSLR = "Y";
					fieldHasBeenModified = true;
				}
				// The received-by mark needs a Y status, whether stored earlier or just set, and a
				// QSLRDATE from this download.
				if (matchedRecord.fldQSLR == "Y" && matchedRecord.fldQSLConfByR.IndexOf("L") == -1 && qslRdate.Length > 0)
				{
					matchedRecord.fldQSLConfByR += "L";
					fieldHasBeenModified = true;
				}

				// Fill rule used for most fields below: the downloaded value is used only when it
				// is non-empty, and only when the stored one is empty or OverwriteExistingData is
				// set.
				if (matchedRecord.fldGridR == null || matchedRecord.fldGridR.Length == 0 || OverwriteExistingData)
				{
					if (qso.fldGridR != null && qso.fldGridR.Length > 0)
					{
						matchedRecord.fldGridR = qso.fldGridR;
						fieldHasBeenModified = true;
					}
				}
				// Country Received.
				if (matchedRecord.fldCountryDXCC == null || matchedRecord.fldCountryDXCC.Length == 0 || OverwriteExistingData)
				{
					if (qso.fldCountryDXCC != null && qso.fldCountryDXCC.Length > 0)
					{
						matchedRecord.fldCountryDXCC = qso.fldCountryDXCC;
						fieldHasBeenModified = true;
					}
				}
				// The name is derived from the stored DXCC after the update above, so a DXCC
				// filled by this download also fills the name.
				if (matchedRecord.fldCountryWorked == null || matchedRecord.fldCountryWorked.Length == 0 || OverwriteExistingData)
				{
					if (matchedRecord.fldCountryDXCC != null && matchedRecord.fldCountryDXCC.Length > 0)
					{
						matchedRecord.fldCountryWorked = ADIF.DetermineADIFCountryName(matchedRecord.fldCountryDXCC);
						fieldHasBeenModified = true;
					}
				}

				if (matchedRecord.fldCQZone == null || matchedRecord.fldCQZone.Length == 0 || OverwriteExistingData)
				{
					if (qso.fldCQZone != null && qso.fldCQZone.Length > 0)
					{
						matchedRecord.fldCQZone = qso.fldCQZone;

						// Zones are zero-padded to two characters: "5" becomes "05".
						if (matchedRecord.fldCQZone.Length == 1)
							matchedRecord.fldCQZone = "0" + matchedRecord.fldCQZone;

						fieldHasBeenModified = true;
					}
				}
				if (matchedRecord.fldITUZone == null || matchedRecord.fldITUZone.Length == 0 || OverwriteExistingData)
				{
					if (qso.fldITUZone != null && qso.fldITUZone.Length > 0)
					{
						matchedRecord.fldITUZone = qso.fldITUZone;

						if (matchedRecord.fldITUZone.Length == 1)
							matchedRecord.fldITUZone = "0" + matchedRecord.fldITUZone;

						fieldHasBeenModified = true;
					}
				}

				if (matchedRecord.fldState == null || matchedRecord.fldState.Length == 0 || OverwriteExistingData)
				{
					if (qso.fldState != null && qso.fldState.Length > 0)
					{
						matchedRecord.fldState = qso.fldState;
						fieldHasBeenModified = true;
					}
				}
				if (matchedRecord.fldCountyR == null || matchedRecord.fldCountyR.Length == 0 || OverwriteExistingData)
				{
					if (qso.fldCountyR != null && qso.fldCountyR.Length > 0)
					{
						// The stored county passes through ADIF.ProcessCountyForImport, the same
						// conversion applied to the list column.
						matchedRecord.fldCountyR = ADIF.ProcessCountyForImport(qso.fldCountyR);
						fieldHasBeenModified = true;
					}
				}
				if (matchedRecord.fldIOTA == null || matchedRecord.fldIOTA.Length == 0 || OverwriteExistingData)
				{
					if (qso.fldIOTA != null && qso.fldIOTA.Length > 0)
					{
						matchedRecord.fldIOTA = qso.fldIOTA;
						fieldHasBeenModified = true;
					}
				}
				if (matchedRecord.fldPropMode == null || matchedRecord.fldPropMode.Length == 0 || OverwriteExistingData) 
				{
					if (qso.fldPropMode != null && qso.fldPropMode.Length > 0)
					{
						matchedRecord.fldPropMode = qso.fldPropMode;
						fieldHasBeenModified = true;
					}
				}
				if (matchedRecord.fldSatName == null || matchedRecord.fldSatName.Length == 0 || OverwriteExistingData) 
				{
					if (qso.fldSatName != null && qso.fldSatName.Length > 0)
					{
						matchedRecord.fldSatName = qso.fldSatName;
						fieldHasBeenModified = true;
					}
				}

				// Frequency is only filled when empty; OverwriteExistingData does not apply to it.
				if (matchedRecord.fldFrequency == null || matchedRecord.fldFrequency.Length == 0)
				{
					if (qso.fldFrequency != null && qso.fldFrequency.Length > 0)
					{
						matchedRecord.fldFrequency = qso.fldFrequency;
						fieldHasBeenModified = true;
					}
				}

				string sResult = " - Ok.";

				// Only a changed contact is written back through EditExistingRecord and reported;
				// an unchanged match adds no text to t.
				if (fieldHasBeenModified == true)
				{
					MainWorker.EditExistingRecord(MainWorker.userPathFile, matchedRecord, matchedRecord.fldPrimaryKey);
					sResult = " - Updated.";
					// Tests the stored QSLR, so a contact confirmed earlier also reads "Confirmed"
					// whenever any other field changed.
					if (matchedRecord.fldQSLR != null && matchedRecord.fldQSLR == "Y")
					{
						sResult = " - Updated and Confirmed!";
					}
					t.AppendText("\r\n" + matchedRecord.fldCall + sResult);
				}
			}
			else
			{
				// The first unmatched record of an import brings up the prompt; the answer applies
				// to every later one in the same import.
				if (!AskedAboutAdding)
				{
					AskedAboutAdding = true;
					System.Media.SystemSounds.Beep.Play();
					if (MessageBox.Show("You have downloaded one or more records that are not currently in your log.  Would you like to add them?",
						"Add Additional Record(s)?", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						AddRecords = true;
					}
				}

				if (AddRecords)
				{
					// A new contact is marked as sent via LoTW, and as received via LoTW only when
					// its status is Y and a QSLRDATE is present.
					NeedToOpenLogFile = true;
					qso.fldQSLS = "Y";
					qso.fldQSLConfByS = "L";

					if (qso.fldQSLR == "Y" && qslRdate.Length > 0)
						qso.fldQSLConfByR = "L";

					if (qso.fldQSLConfByR == null)
						qso.fldQSLConfByR = "";

					// The contact is saved and then put into QSOList, so a repeat of it later in
					// the same download can match instead of being added again.
					ADIF.FinalCheckBeforeAdding(ref qso);

					MainWorker.AddRecord(qso, 1);
					QSOList.QSOlist.Add(qso);
					t.AppendText("\r\n" + qso.fldCall + " - added!");
				}
				else
				{
					t.AppendText("\r\n" + qso.fldCall + " - ignored.");
				}
			}

			//  Partial support for imported data display.
			string count = (l.Items.Count + 1).ToString();
			// Nulls become empty strings on the downloaded object itself. For an added contact
			// that object is now in QSOList, so these defaults and the zone padding also end up
			// there.
			string[] arr = new string[14];

				if (qso.fldCall == null)
					qso.fldCall = "";
				if (qso.fldBand == null)
					qso.fldBand = "";
				if (qso.fldMode == null)
					qso.fldMode = "";
				if (qso.fldDateStr == null)
					qso.fldDateStr = "";
				// The list shows HH:MM and the county without its state, but the record keeps both as
				// they are: an added one is already in QSOList and may be edited and saved later.
				string timeOnShown = "";
				if (qso.fldTimeOnStr == null)
					qso.fldTimeOnStr = "";
				else
					timeOnShown = qso.fldTimeOnStr.Substring(0, 5);
				if (qso.fldQSLR == null)
					qso.fldQSLR = "";
				if (qslRdate == null)
					qslRdate = "";

				if (qso.fldCountryWorked == null)
					qso.fldCountryWorked = "";
				// The country name is derived from DXCC only when none is set yet.
				if (qso.fldCountryDXCC != null && qso.fldCountryDXCC.Length > 0)
					if (qso.fldCountryWorked.Length == 0)
						qso.fldCountryWorked = ADIF.DetermineADIFCountryName(qso.fldCountryDXCC);

				if (qso.fldCQZone == null)
					qso.fldCQZone = "";
				else if (qso.fldCQZone.Length == 1)
						qso.fldCQZone = "0" + qso.fldCQZone;

				if (qso.fldITUZone == null)
					qso.fldITUZone = "";
				else if (qso.fldITUZone.Length == 1)
						qso.fldITUZone = "0" + qso.fldITUZone;
					
				if (qso.fldIOTA == null)
					qso.fldIOTA = "";

				if (qso.fldGridR == null)
					qso.fldGridR = "";
				if (qso.fldState == null)
					qso.fldState = "";

				if (qso.fldCountyR == null)
				{
					qso.fldCountyR = "";
				}

			arr[0] = qso.fldCall;
			arr[1] = qso.fldBand;
			arr[2] = qso.fldMode;
			arr[3] = qso.fldDateStr;
			// Empty when the record had no time on.
			arr[4] = timeOnShown;
			arr[5] = qso.fldQSLR;
			arr[6] = qslRdate;
			arr[7] = qso.fldCountryWorked;
			arr[8] = qso.fldCQZone;
			arr[9] = qso.fldITUZone;
			arr[10] = qso.fldIOTA;
			arr[11] = qso.fldGridR;
			arr[12] = qso.fldState;
			arr[13] = ADIF.ProcessCountyForImport(qso.fldCountyR);

			// The row number is the list's count plus one, so rows are numbered from 1 in arrival
			// order.
			ListviewManager.AddItem(l, count, arr);
		}
		
		/// <summary>
		/// Signs and uploads an ADIF file by running the TQSL program in tQSLPath. LoTWHome follows
		/// -l, and the file path comes last; ".adi" is appended here, so callers pass the path
		/// without an extension. The exact command and the program's output are written to t.
		/// Returns true whenever no exception is thrown, whatever the program reported, and false
		/// after showing an error box.
		/// </summary>
		public static bool SignRecordsWithTQSLSoftware(string ADIFPathAndFileToSign, string tQSLPath, string LoTWHome, TextBox t)
		{
			try
			{
				ADIFPathAndFileToSign = ADIFPathAndFileToSign + ".adi";

				t.AppendText("\r\nStarting ARRL's LoTW TQSL Software to sign and upload the records you selected...");
				System.Windows.Forms.Application.DoEvents();

				if (tQSLPath.Length > 0)
				{
					// Drops a trailing backslash so the join below has one separator: "C:\TQSL\"
					// becomes "C:\TQSL".
					if (tQSLPath.Substring(tQSLPath.Length - 1) == @"\")
						tQSLPath = tQSLPath.Substring(0, tQSLPath.Length - 1);
				}

				//  For TQSL 1.10 and higher the EXE has moved to the new folder.
				string tQSLEXE = tQSLPath + ApplicationPath.LinuxForwardSlashes(@"\tqsl", false);

				//  For LoTW-Wine the paths need to be converted and since TQSL.exe is the full path
				//  string, a full conversion of the data path is needed which will be cleaned up below.
				if (ApplicationPath.IsLinux || ApplicationPath.IsWine)
					if (ADIFPathAndFileToSign.Length > 2)
						if (ADIFPathAndFileToSign.Substring(1, 1) == @":")
							ADIFPathAndFileToSign = ADIFPathAndFileToSign.Substring(2);

				// Both paths are quoted so that spaces survive. On Linux or Wine the drive prefix
				// was removed just above, so "C:\Logs\x.adi" arrives as "\Logs\x.adi".
				string tQSLArgumentsDateRange = @"-d -u -x -l """ + LoTWHome + @""" """ + ADIFPathAndFileToSign + @"""";

				//  The following argument uses the date from the ADIF file.  TQSL has optional arguments of -start-date and -end-date
				string tQSLArgumentsNoDateRange = @"-u -x -l """ + LoTWHome + @""" """ + ADIFPathAndFileToSign + @"""";

				//  If we are using the date in the ADIF file, don't use the dates in tQSLArgumentsDateRange.
				if (ShowDateRangeMessageBox == true)
					tQSLArgumentsDateRange = tQSLArgumentsNoDateRange;

				//  At this point, the string formatting should match Wine or Linux format.
				if (ApplicationPath.IsLinux || ApplicationPath.IsWine)
				{
					// Only the argument string is converted. After the slash change, the two
					// case-sensitive replacements turn "/users/x/My Documents/" into
					// "/home/x/Documents/".
					tQSLArgumentsDateRange = ApplicationPath.LinuxForwardSlashes(tQSLArgumentsDateRange, true);
					tQSLArgumentsDateRange = tQSLArgumentsDateRange.Replace("/users/", "/home/");
					tQSLArgumentsDateRange = tQSLArgumentsDateRange.Replace("/My Documents/", "/Documents/");
				}
				
				string Results = "";
				string ErrorResults = "";

				t.AppendText("\r\n\r\nAmateur Contact Log " + Constants.ProgramVersion + " is sending the following commands to ARRL's TQSL software:"
					+ "\r\n\r\nPath to TQSL:  " + tQSLEXE 
					+ "\r\nCommand arguments to TQSL:  " + tQSLArgumentsDateRange);

				// Runs the program and fills both output strings by reference.
				ShellFunctions.ExecuteShellReadResults(tQSLEXE, tQSLArgumentsDateRange, ref ErrorResults, ref Results);

				// A placeholder keeps the report from being blank when the program wrote nothing.
				if (ErrorResults.Length == 0 && Results.Length == 0)
				{
					Results = "There was no message from the TQSL software.";
				}

				// Date and time are taken in UTC.
				t.AppendText("\r\n\r\nTQSL Software Execution Complete!  "
						+ StringFunctions.DateSlashEnsure(MainWorker.DateFormatForUserOption(DateTime.UtcNow.ToString())) + "  "
						+ DateTime.UtcNow.ToString("HH:mm") +
						"\r\n\r\nTQSL software reports:\r\n\r\n" + Results + " " + ErrorResults
						+ "-----\r\nNothing is changed in your log immediately following an upload to ensure that LoTW first "
						+ "properly processes your data.  " +
						  "After you download the records that you uploaded to LoTW,  AC Log will "
						+ "then mark them appropriately as sent in your log with an L in the Sent Confirmed By field to indicate LoTW.  Please wait for LoTW to process your data (usually just a short time, but it can take up to a day or more following popular contests).  Then do a Download (typically All Since) to update your records.\r\n\r\n");

				Application.DoEvents();

				// True only means no exception occurred; whether the upload worked must be read
				// from the output shown in t.
				return true;
			}
			catch (Exception ex)
			{	MessageBox.Show(ex.Message +
					"\r\n\r\nUnable to sign records.  Please be sure that you have installed the current version of the Trusted QSL software and have the path set correctly.\r\n\r\n" +
					"Also make sure that your station location specified above matches the station location as specified in the TQSL software.", "Unable to Sign Records", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				// Any failure, including a bad path or a failed launch, lands here and reports
				// false.
				return false;
			}

		}
	}
}
