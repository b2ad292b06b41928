/*
 * String helpers used all over the program: key-press filters for the entry fields (capitals,
 * digits, dates), the in-string lookup that completes a typed name from a list, parsing of
 * comma-delimited lines and of one field out of an XML-style record, decimal separator handling
 * for cultures that write a comma, and the text forms of colours and fonts that the settings
 * files store (ColorToString/StringToColor and FontToString/StringToFont read back what they
 * write).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class StringFunctions
    {
        #region " Key press filters                     "
        /// <summary>
        /// Upper-cases the typed character. A cleared key ('\0') stays cleared.
        /// </summary>
        public static void CapitalForce(KeyPressEventArgs e)
        {
            e.KeyChar = char.ToUpper(e.KeyChar);
        }

        public static void LowerCaseForce(KeyPressEventArgs e)
        {
            e.KeyChar = char.ToLower(e.KeyChar);
        }

        /// <summary>
        /// Lets only digits through, plus control keys (backspace, and the '\0' left by a key the
        /// generic handler already took) when allowControlKeys is set and '-' when allowMinusSign
        /// is set. Any other key is marked handled so it never reaches the box.
        /// </summary>
        public static void NumberForce(KeyPressEventArgs e, bool allowControlKeys, bool allowMinusSign)
        {
            if (char.IsDigit(e.KeyChar)) return;
            if (allowControlKeys && char.IsControl(e.KeyChar)) return;
            if (allowMinusSign && e.KeyChar == '-') return;
            e.Handled = true;
        }

        /// <summary>
        /// Digits and '.' only (power, points).
        /// </summary>
        public static void NumberForceDecimal(KeyPressEventArgs e, bool allowControlKeys)
        {
            if (e.KeyChar == '.') return;
            NumberForce(e, allowControlKeys, false);
        }

        /// <summary>
        /// Digits, '.' and ',' (frequency: cultures with a decimal comma type ',').
        /// </summary>
        public static void NumberForceDecimalComma(KeyPressEventArgs e, bool allowControlKeys)
        {
            if (e.KeyChar == '.' || e.KeyChar == ',') return;
            NumberForce(e, allowControlKeys, false);
        }

        /// <summary>
        /// Digits and the separators a date or a time is typed with: ':' '/' '-' '.' and the
        /// current culture's own date and time separators.
        /// </summary>
        public static void NumberForceDateTime(KeyPressEventArgs e, bool allowControlKeys)
        {
            string c = e.KeyChar.ToString();
            DateTimeFormatInfo dtf = CultureInfo.CurrentCulture.DateTimeFormat;
            if (":/-.".IndexOf(e.KeyChar) > -1 || c == dtf.DateSeparator || c == dtf.TimeSeparator) return;
            NumberForce(e, allowControlKeys, false);
        }
        #endregion

        #region " In-string lookup                      "
        /// <summary>
        /// Completes the text before the caret plus the typed key to the first of the first count
        /// names that starts with it (any case), selecting the completed part so typing on
        /// replaces it. A used key is cleared and marked handled; a key that completes nothing is
        /// left alone.
        /// </summary>
        public static void InStringKeyPressLookup(KeyPressEventArgs e, TextBox t, IList<string> list, int count)
        {
            string match = FindInStringMatch(e, t.Text, t.SelectionStart, list, count);
            if (match != null)
            {
                int typedLength = t.SelectionStart + 1;
                t.Text = match;
                t.SelectionStart = typedLength;
                t.SelectionLength = match.Length - typedLength;
                e.KeyChar = '\0';
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same as InStringKeyPressLookup, for a combo box.
        /// </summary>
        public static void InStringKeyPressLookupComboBox(KeyPressEventArgs e, ComboBox c, IList<string> list, int count)
        {
            string match = FindInStringMatch(e, c.Text, c.SelectionStart, list, count);
            if (match != null)
            {
                int typedLength = c.SelectionStart + 1;
                c.Text = match;
                c.SelectionStart = typedLength;
                c.SelectionLength = match.Length - typedLength;
                e.KeyChar = '\0';
                e.Handled = true;
            }
        }

        /// <summary>
        /// After a lookup: a space the lookup could not use as part of a name is still pending,
        /// and then the caller moves on to the next field.
        /// </summary>
        public static bool SeeIfTabRequiredForInStringKeypressLookup(KeyPressEventArgs e, ComboBox c)
        {
            return e.KeyChar == ' ' && !e.Handled;
        }

        private static string FindInStringMatch(KeyPressEventArgs e, string text, int caret, IList<string> list, int count)
        {
            // Control keys (backspace, the cleared '\0') edit normally.
            if (list == null || char.IsControl(e.KeyChar)) return null;

            string typed = text.Substring(0, Math.Min(caret, text.Length)) + e.KeyChar;
            int n = Math.Min(count, list.Count);
            for (int i = 0; i < n; i++)
            {
                if (list[i] != null && list[i].StartsWith(typed, StringComparison.OrdinalIgnoreCase))
                {
                    return list[i];
                }
            }
            return null;
        }
        #endregion

        #region " Parsing                               "
        /// <summary>
        /// Splits one line on commas. Double quotes group text that holds commas and are not kept
        /// ("N0CALL","Pat, hi" gives N0CALL and Pat, hi); each field is trimmed.
        /// </summary>
        public static List<string> ParseCommaDelimitedData(string line)
        {
            List<string> fields = new List<string>();
            StringBuilder field = new StringBuilder();
            bool inQuotes = false;

            foreach (char ch in line)
            {
                if (ch == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (ch == ',' && !inQuotes)
                {
                    fields.Add(field.ToString().Trim());
                    field.Clear();
                }
                else
                {
                    field.Append(ch);
                }
            }
            fields.Add(field.ToString().Trim());
            return fields;
        }

        /// <summary>
        /// Returns the text between &lt;tag&gt; and &lt;/tag&gt; (tag in any case, attributes on
        /// the opening tag allowed, as in an HTML BODY), or "" when the tag is absent.
        /// </summary>
        public static string ParseFieldInXMLRecord(string record, string tag)
        {
            if (string.IsNullOrEmpty(record) || string.IsNullOrEmpty(tag)) return "";

            int search = 0;
            while (true)
            {
                int open = record.IndexOf("<" + tag, search, StringComparison.OrdinalIgnoreCase);
                if (open < 0) return "";

                // "<KEY" must not match "<KEYS>": the name has to end at '>' or a space.
                int afterName = open + tag.Length + 1;
                if (afterName < record.Length && (record[afterName] == '>' || char.IsWhiteSpace(record[afterName])))
                {
                    int start = record.IndexOf('>', afterName);
                    if (start < 0) return "";
                    start++;
                    int end = record.IndexOf("</" + tag + ">", start, StringComparison.OrdinalIgnoreCase);
                    if (end < 0) return "";
                    return record.Substring(start, end - start);
                }
                search = afterName;
            }
        }

        /// <summary>
        /// Parses a number written with '.' or ',' as the decimal mark (cluster spots, the band
        /// plan file), whatever the current culture. Text that is no number gives 0.
        /// </summary>
        public static double TryParseStringToDouble(string s)
        {
            double d;
            if (s != null && double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            return 0;
        }

        /// <summary>
        /// Removes digits from the text, and also '.', ',' and spaces unless kept, so "14.074"
        /// gives "" (a number) and "W1AW" gives "WAW".
        /// </summary>
        public static string StripNumbersFromString(string s, bool keepDecimalPoint, bool keepComma, bool keepSpaces)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char ch in s)
            {
                if (char.IsDigit(ch)) continue;
                if (ch == '.' && !keepDecimalPoint) continue;
                if (ch == ',' && !keepComma) continue;
                if (ch == ' ' && !keepSpaces) continue;
                sb.Append(ch);
            }
            return sb.ToString();
        }

        public static int AsciiValueSingleCharacterString(string s)
        {
            return (int)s[0];
        }

        /// <summary>
        /// True when word stands in text on its own, bounded by spaces or the ends of the text.
        /// </summary>
        public static bool InStringSpaceBeginningEndCheck(string text, string word)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(word)) return false;
            return (" " + text + " ").IndexOf(" " + word + " ", StringComparison.Ordinal) > -1;
        }

        /// <summary>
        /// The file name after the last '\' or '/'.
        /// </summary>
        public static string GetFileNameFromFilePath(string path)
        {
            int i = path.LastIndexOfAny(new char[] { '\\', '/' });
            return path.Substring(i + 1);
        }

        /// <summary>
        /// Field letters and square digits upper case, subsquare letters lower case: fn31PR gives
        /// FN31pr, as the grid-to-position maths expects.
        /// </summary>
        public static string Ensure6DigitGridHasProperCase(string grid)
        {
            if (grid.Length <= 4) return grid.ToUpper();
            return grid.Substring(0, 4).ToUpper() + grid.Substring(4).ToLower();
        }

        /// <summary>
        /// Compares dotted version numbers part by part: -1 when a is older than b, 0 when equal,
        /// 1 when newer. A missing part counts as 0; a part that is no number is compared as text.
        /// </summary>
        public static int VersionCompare(string a, string b)
        {
            string[] pa = (a ?? "").Trim().Split('.');
            string[] pb = (b ?? "").Trim().Split('.');
            int n = Math.Max(pa.Length, pb.Length);
            for (int i = 0; i < n; i++)
            {
                string sa = i < pa.Length ? pa[i].Trim() : "0";
                string sb = i < pb.Length ? pb[i].Trim() : "0";
                long na, nb;
                int result;
                if (long.TryParse(sa, out na) && long.TryParse(sb, out nb))
                {
                    result = na.CompareTo(nb);
                }
                else
                {
                    result = string.Compare(sa, sb, StringComparison.OrdinalIgnoreCase);
                }
                if (result != 0) return result < 0 ? -1 : 1;
            }
            return 0;
        }
        #endregion

        #region " Dates, times and decimal separators   "
        /// <summary>
        /// Valid when the text parses as a date or time in the current culture, the same way the
        /// logging code later reads it.
        /// </summary>
        public static bool CheckValidDateTime(string s)
        {
            DateTime dt;
            return DateTime.TryParse(s, out dt);
        }

        /// <summary>
        /// A "/" in a custom date format is the culture's date separator, so "yyyy/MM/dd" can
        /// come out as 2024.01.05; this turns it back into 2024/01/05.
        /// </summary>
        public static string DateSlashEnsure(string date)
        {
            string separator = CultureInfo.CurrentCulture.DateTimeFormat.DateSeparator;
            if (separator.Length > 0 && separator != "/")
            {
                return date.Replace(separator, "/");
            }
            return date;
        }

        /// <summary>
        /// Whole hours, minutes and seconds: 3725 seconds give "1 h 2 min 5 s".
        /// </summary>
        public static string FormatElapsedTime(TimeSpan ts)
        {
            return (int)ts.TotalHours + " h " + ts.Minutes + " min " + ts.Seconds + " s";
        }

        public static bool CheckIfCommaForDecimalFormat()
        {
            return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
        }

        /// <summary>
        /// For text sent out (cluster spots): a culture's decimal comma becomes '.'.
        /// </summary>
        public static string CheckAndReformatForCommaInsteadOfDecimal(string s)
        {
            if (CheckIfCommaForDecimalFormat())
            {
                return s.Replace(',', '.');
            }
            return s;
        }

        /// <summary>
        /// For text read in (callbook latitudes): '.' becomes ',' where the culture parses a
        /// decimal comma.
        /// </summary>
        public static string CheckAndReplaceDecimalWithComma(string s)
        {
            if (CheckIfCommaForDecimalFormat())
            {
                return s.Replace('.', ',');
            }
            return s;
        }
        #endregion

        #region " Colours, fonts and exceptions         "
        /// <summary>
        /// "R,G,B", or "A,R,G,B" when not opaque; an empty colour gives "".
        /// </summary>
        public static string ColorToString(Color c)
        {
            if (c.IsEmpty) return "";
            if (c.A == 255) return c.R + "," + c.G + "," + c.B;
            return c.A + "," + c.R + "," + c.G + "," + c.B;
        }

        /// <summary>
        /// Reads what ColorToString writes. Empty or unreadable text gives Color.Empty, which a
        /// control takes as "use the default colour".
        /// </summary>
        public static Color StringToColor(string s)
        {
            if (string.IsNullOrEmpty(s)) return Color.Empty;
            try
            {
                string[] parts = s.Split(',');
                int[] v = new int[parts.Length];
                for (int i = 0; i < parts.Length; i++)
                {
                    v[i] = int.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
                }
                if (v.Length == 3) return Color.FromArgb(v[0], v[1], v[2]);
                if (v.Length == 4) return Color.FromArgb(v[0], v[1], v[2], v[3]);
            }
            catch (Exception)
            {
                // Fall through to the empty colour.
            }
            return Color.Empty;
        }

        /// <summary>
        /// "Arial, 15.75pt" and ", style=Bold, Italic" when styled; a null font gives "".
        /// </summary>
        public static string FontToString(Font f)
        {
            if (f == null) return "";
            string s = f.Name + ", " + f.SizeInPoints.ToString(CultureInfo.InvariantCulture) + "pt";
            if (f.Style != FontStyle.Regular)
            {
                s += ", style=" + f.Style.ToString();
            }
            return s;
        }

        /// <summary>
        /// Reads what FontToString writes. Empty or unreadable text gives null, which the start-up
        /// code takes as "no saved appearance".
        /// </summary>
        public static Font StringToFont(string s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            try
            {
                string[] parts = s.Split(',');
                string name = parts[0].Trim();
                string size = parts[1].Trim();
                if (size.EndsWith("pt", StringComparison.OrdinalIgnoreCase))
                {
                    size = size.Substring(0, size.Length - 2);
                }
                float points = float.Parse(size, NumberStyles.Float, CultureInfo.InvariantCulture);

                FontStyle style = FontStyle.Regular;
                if (parts.Length > 2)
                {
                    string styles = string.Join(",", parts, 2, parts.Length - 2).Trim();
                    if (styles.StartsWith("style=", StringComparison.OrdinalIgnoreCase))
                    {
                        styles = styles.Substring(6);
                    }
                    style = (FontStyle)Enum.Parse(typeof(FontStyle), styles, true);
                }
                return new Font(name, points, style, GraphicsUnit.Point);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Type, message, source, stack trace and target of the exception and each inner one, for
        /// error boxes and the clipboard.
        /// </summary>
        public static string GetExceptionDetails(Exception ex)
        {
            StringBuilder sb = new StringBuilder();
            while (ex != null)
            {
                sb.Append("Exception: " + ex.GetType().FullName
                    + "\r\nMessage: " + ex.Message
                    + "\r\nSource: " + ex.Source
                    + "\r\nStackTrace: " + ex.StackTrace
                    + "\r\nTargetSite: " + ex.TargetSite?.ToString()
                    + "\r\n\r\n");
                ex = ex.InnerException;
            }
            return sb.ToString();
        }
        #endregion
    }
}
