/*
 * Looks up a callsign in the HamCall database, either through a native library reading a CD or
 * through an HTTP request to hamcall.net, and copies twenty fields into the caller's ref strings.
 * Both lookup paths end with the same raw byte record and hand it to ProcessDataSegment.
 * ProcessDataSegment finds each field by the marker byte that comes before it. The record text is
 * first searched for "ERROR:" and "NOT FOUND:". If a lookup fails, it returns false and leaves
 * every ref argument unchanged.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZalleDor
{
    class HamCall
    {

        /// <summary>
        /// Escaped and sent in the query string of every lookup made by LookupCall.
        /// </summary>
        public static string UserName = "";

        public static string Password = "";

        public static bool HamcallInternetEnabled = false;

        /// <summary>
        /// Drive letter without a colon; LookupCallOnCD adds ":\HAM0\", so "D" gives the path
        /// D:\HAM0\.
        /// </summary>
        public static string CDDrive = "D";

        public static bool HamcallCDEnabled = false;

        /// <summary>
        /// VBByRefStr marshalling lets the native lookup write its record into the managed string
        /// passed by reference, and Length limits how many characters it may fill.
        /// </summary>
        [DllImport("hamcal32.dll")]
        public static extern int LookupCallSign(string Path, string CallSign, int Length, [MarshalAs(UnmanagedType.VBByRefStr)] ref string Buffer);



        /// <summary>
        /// Reads a record from the native library and parses it into the ref fields. Returns true
        /// only when the record has neither error marker.
        /// </summary>
        public static bool LookupCallOnCD(string callsign, ref string tClass, ref string tBMCode,
            ref string tFirstName, ref string tMiddleName, ref string tLastName, ref string tSuffix,
            ref string tStreet, ref string tPrefixCountry, ref string tCity, ref string tStateProv,
            ref string tZip, ref string tCounty, ref string tLat, ref string tLong, ref string tGridSquare,
            ref string tMailing, ref string tTenTen, ref string tFrn, ref string tIOTA, ref string tFists)
        {
            try
            {
                // Fills the buffer with 2000 null characters and passes a length of 1999 to the
                // native call.
                string buffer = new string("\0".ToCharArray()[0], 2000); // Null character var length string
                LookupCallSign(HamCall.CDDrive + ":\\HAM0\\", callsign, buffer.Length - 1, ref buffer); // Search...
                // The trimmed copy is used only for the marker text tests. The bytes are taken
                // from the untrimmed buffer, and its trailing nulls are removed later by
                // ProcessDataSegment.
                string workingString = buffer.Trim("\0".ToCharArray()[0]);
                // ISO-8859-1 turns each character from 0 to 255 into one byte of the same value,
                // so the marker bytes match the numbers ProcessDataSegment compares.
                byte[] bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(buffer);

                if (bytes != null)
                {
                    // The test is not case sensitive because of ToUpper. An error shows a message
                    // and returns before any ref argument is written.
                    if (workingString.ToUpper().IndexOf("ERROR:") > -1)
                    {
                        System.Windows.Forms.MessageBox.Show("There was an error accessing the Hamcall Internet database.  Please verify your username and password and then try again.", "HamCall Internet Database Access Error.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                    else if (workingString.ToUpper().IndexOf("NOT FOUND:") > -1)
                    {
                        // A callsign that is not found returns false without showing a message.
                        return false;
                    }

                    // Each field is read by its marker byte. A marker missing from the record
                    // gives an empty string for that field.
                    tClass = ProcessDataSegment(bytes, 182);
                    tBMCode = ProcessDataSegment(bytes, 183);
                    tFirstName = ProcessDataSegment(bytes, 184);
                    tMiddleName = ProcessDataSegment(bytes, 185);
                    tLastName = ProcessDataSegment(bytes, 186);
                    tSuffix = ProcessDataSegment(bytes, 187);
                    tStreet = ProcessDataSegment(bytes, 188);
                    tPrefixCountry = ProcessDataSegment(bytes, 189);
                    tCity = ProcessDataSegment(bytes, 191);
                    tStateProv = ProcessDataSegment(bytes, 192);
                    tZip = ProcessDataSegment(bytes, 193);
                    tCounty = ProcessDataSegment(bytes, 198);
                    tLat = ProcessDataSegment(bytes, 200);
                    tLong = ProcessDataSegment(bytes, 201);
                    tGridSquare = ProcessDataSegment(bytes, 202);
                    tMailing = ProcessDataSegment(bytes, 209);
                    tTenTen = ProcessDataSegment(bytes, 216);
                    tFrn = ProcessDataSegment(bytes, 217);
                    tIOTA = ProcessDataSegment(bytes, 218);
                    tFists = ProcessDataSegment(bytes, 219);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception from the native call or parsing is shown to the user and turned
                // into false.
                MessageBox.Show("Error on Hamcall CD Lookup.\r\n\r\n" + ex.Message, "Hamcall CD Lookup Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        /// <summary>
        /// Same flow as LookupCallOnCD, but the raw record comes from an HTTPS request.
        /// </summary>
        public static bool LookupCall(string callsign, ref string tClass, ref string tBMCode,
            ref string tFirstName, ref string tMiddleName, ref string tLastName, ref string tSuffix,
            ref string tStreet, ref string tPrefixCountry, ref string tCity, ref string tStateProv,
            ref string tZip, ref string tCounty, ref string tLat, ref string tLong, ref string tGridSquare,
            ref string tMailing, ref string tTenTen, ref string tFrn, ref string tIOTA, ref string tFists)
        {
            try
            {
                // Each query value is escaped, so a password such as "a&b" is sent as "a%26b" and
                // does not split the query string.
                byte[] byteData = WebData.GetWebDataBytes("https://hamcall.net/call?username=" + Uri.EscapeDataString(UserName) + "&password=" + Uri.EscapeDataString(Password) + "&rawlookup=1&callsign=" + Uri.EscapeDataString(callsign) + "&program=ACLog", "ISO-8859-1", true); // Bytes to memory stream

                string workingString = "";

                // A null result from WebData returns false without a message.
                if (byteData != null)
                {
                    // Turns each byte into the char with the same code. The string is used only
                    // for the marker tests; the fields are parsed from byteData.
                    foreach (byte data in byteData)
                        workingString = workingString + Convert.ToChar(data);

                    if (workingString.ToUpper().IndexOf("ERROR:") > -1)
                    {
                        System.Windows.Forms.MessageBox.Show("There was an error accessing the Hamcall Internet database.  Please verify your username and password and then try again.", "HamCall Internet Database Access Error.", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return false;
                    }
                    else if (workingString.ToUpper().IndexOf("NOT FOUND:") > -1)
                    {
                        return false;
                    }

                    tClass = ProcessDataSegment(byteData, 182);
                    tBMCode = ProcessDataSegment(byteData, 183);
                    tFirstName = ProcessDataSegment(byteData, 184);
                    tMiddleName = ProcessDataSegment(byteData, 185);
                    tLastName = ProcessDataSegment(byteData, 186);
                    tSuffix = ProcessDataSegment(byteData, 187);
                    tStreet = ProcessDataSegment(byteData, 188);
                    tPrefixCountry = ProcessDataSegment(byteData, 189);
                    tCity = ProcessDataSegment(byteData, 191);
                    tStateProv = ProcessDataSegment(byteData, 192);
                    tZip = ProcessDataSegment(byteData, 193);
                    tCounty = ProcessDataSegment(byteData, 198);
                    tLat = ProcessDataSegment(byteData, 200);
                    tLong = ProcessDataSegment(byteData, 201);
                    tGridSquare = ProcessDataSegment(byteData, 202);
                    tMailing = ProcessDataSegment(byteData, 209);
                    tTenTen = ProcessDataSegment(byteData, 216);
                    tFrn = ProcessDataSegment(byteData, 217);
                    tIOTA = ProcessDataSegment(byteData, 218);
                    tFists = ProcessDataSegment(byteData, 219);
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error on Hamcall Internet Lookup.\r\n\r\n" + ex.Message, "Hamcall Internet Lookup Error", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }
        }

        /// <summary>
        /// Returns the text after the first byte equal to charID, up to the next byte above 181,
        /// cut at the first null. For example, bytes 184,'J','O','H','N',185 with charID 184 give
        /// "JOHN". A charID that never occurs gives "".
        /// </summary>
        static string ProcessDataSegment(byte[] byteData, int charID)
        {
            try
            {
                string data = "";
                bool procData = false;

                foreach (byte tByte in byteData)
                {
                    // The flag is checked before it is set within the same pass, so the marker
                    // byte itself is never added. Once capture starts, later bytes equal to charID
                    // have no further effect.
                    if (procData)
                    {
                        // Any byte value above 181 ends the value, whether it is the next field's
                        // marker or a Latin-1 character in that range.
                        if (tByte > 181)
                            break;
                        data = data + Convert.ToChar(tByte);
                    }
                    if (!procData && tByte == charID)
                        procData = true;
                }
            
                // Cuts the value at the first null, so the last field in the null-padded CD buffer
                // does not carry the padding.
                if (data.Contains("\0")) // Null check
                    data = data.Substring(0, data.IndexOf("\0"));

                return data;
            }
            catch
            {
                // A parsing failure returns an empty field instead of aborting the whole lookup.
                return "";
            }
        }
    }
}
