/*
 * Stand-in for the confirmation services: ARRL's Logbook of the World (TQSL upload, status
 * report, users list), eQSL.cc (ADIF import, inbox), the QRZ Logbook API and Club Log's log
 * upload, at the URLs the program uses. Each service keeps its own store under
 * DATAFOLDER/<host>/: accounts.txt (one account a line, comma separated, see each service),
 * log/<CALL>.adi (logs other stations already uploaded, shipped as data) and uploads/<CALL>.adi
 * (what is uploaded here, one file per uploading call). A contact is confirmed when the other
 * station's store holds it too: the same two calls, band and mode, and times within 30 minutes.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ZalleDor.WebServices
{
    class Confirmations
    {
        // Requests run on pool threads and several may write the same store.
        private static readonly object storeLock = new object();
        private static readonly Encoding Latin1 = Encoding.GetEncoding("ISO-8859-1");

        #region Answer
        /// <summary>
        /// Answers the request when it is one of these services' and returns true; false leaves
        /// it to the file site.
        /// </summary>
        public static bool Answer(string dataFolder, HttpListenerRequest request, HttpListenerResponse response)
        {
            string host = request.Url.Host.ToLowerInvariant();
            string path = request.Url.AbsolutePath.ToLowerInvariant();
            string folder = Path.Combine(dataFolder, host);
            NameValueCollection q = request.QueryString;
            lock (storeLock)
            {
                switch (host + path)
                {
                    case "lotw.arrl.org/lotw/upload":
                        LoTWUpload(folder, Multipart(request), response);
                        return true;
                    case "lotw.arrl.org/lotwuser/lotwreport.adi":
                        LoTWReport(folder, q, response);
                        return true;
                    case "lotw.arrl.org/lotw-user-activity.csv":
                        LoTWUsers(folder, response);
                        return true;
                    case "www.eqsl.cc/qslcard/importadif.cfm":
                        EQSLImport(folder, q["ADIFData"] ?? "", response);
                        return true;
                    case "www.eqsl.cc/qslcard/downloadinbox.cfm":
                        EQSLInbox(folder, q, response);
                        return true;
                    case "logbook.qrz.com/api":
                        QRZApi(folder, Form(request), response);
                        return true;
                    case "clublog.org/putlogs.php":
                        ClubLogUpload(folder, Multipart(request), response);
                        return true;
                }
                // eQSL's built inbox files are fetched by the name its inbox page gave.
                if (host == "www.eqsl.cc" && path.StartsWith("/qslcard/downloadedfiles/"))
                {
                    string file = Path.Combine(folder, "uploads", "downloadedfiles", Path.GetFileName(path));
                    if (File.Exists(file))
                    {
                        Send(response, 200, File.ReadAllText(file, Latin1));
                    }
                    else
                    {
                        response.StatusCode = 404;
                    }
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region LoTW
        // accounts.txt: user,password,CALL. The upload is TQSL's file, whose header names the
        // call its certificate signs for.
        private static void LoTWUpload(string folder, Dictionary<string, string> form, HttpListenerResponse response)
        {
            string file;
            form.TryGetValue("upfile", out file);
            string call = Header(file ?? "", "STATION_CALLSIGN").ToUpperInvariant();
            // Only the call named in the file's header is checked against accounts.txt, and no
            // signature is verified, unlike Logbook of the World, which accepts only contacts
            // signed with that call's certificate.
            if (Account(folder, 2, call) == null)
            {
                Send(response, 200, "<!-- .UPL. rejected -->\r\nNo Logbook of the World account holds a certificate for " + call + ".");
                return;
            }
            int duplicates;
            int added = Store(folder, call, Records(file), out duplicates);
            Send(response, 200, "<!-- .UPL. accepted -->\r\nFile queued for processing: " + added + " QSOs added, " + duplicates + " duplicates.");
        }

        // qso_qsl=yes lists the confirmed contacts confirmed since qso_qslsince, otherwise every
        // contact received since qso_qsorxsince.
        private static void LoTWReport(string folder, NameValueCollection q, HttpListenerResponse response)
        {
            string[] account = Account(folder, 0, q["login"]);
            if (account == null || account[1] != q["password"])
            {
                Send(response, 200, "<HTML><BODY>Username/password incorrect</BODY></HTML>");
                return;
            }
            string call = account[2].ToUpperInvariant();
            bool confirmedOnly = (q["qso_qsl"] ?? "yes").ToLowerInvariant() == "yes";
            string since = ((confirmedOnly ? q["qso_qslsince"] : q["qso_qsorxsince"]) ?? "").Replace("-", "");
            List<Dictionary<string, string>> all = Load(folder);
            StringBuilder body = new StringBuilder();
            int count = 0;
            foreach (Dictionary<string, string> mine in all.Where(r => r["APP_OWNER"] == call))
            {
                Dictionary<string, string> theirs = all.FirstOrDefault(r => Confirms(mine, r));
                string qslDate = theirs == null ? "" : string.CompareOrdinal(mine["APP_RX"], theirs["APP_RX"]) > 0 ? mine["APP_RX"] : theirs["APP_RX"];
                if ((confirmedOnly && theirs == null) || string.CompareOrdinal(confirmedOnly ? qslDate : mine["APP_RX"], since) < 0)
                {
                    continue;
                }
                count++;
                body.Append(Field("APP_LoTW_OWNCALL", call) + Field("STATION_CALLSIGN", call) + Field("CALL", Get(mine, "CALL")) + Field("BAND", Get(mine, "BAND"))
                    + Field("MODE", Get(mine, "MODE")) + Field("QSO_DATE", Get(mine, "QSO_DATE")) + Field("TIME_ON", Get(mine, "TIME_ON"))
                    + Field("QSL_RCVD", theirs == null ? "N" : "Y"));
                if (theirs != null)
                {
                    // The DXCC before the state, as LoTW gives them: the program keeps a state only for
                    // the DXCC entities that have states.
                    body.Append(Field("QSLRDATE", qslDate.Substring(0, 8)) + Field("GRIDSQUARE", Get(theirs, "MY_GRIDSQUARE"))
                        + Field("DXCC", Dxcc(Path.GetDirectoryName(folder), Get(mine, "CALL"))) + Field("STATE", Get(theirs, "MY_STATE")));
                }
                body.Append("<eor>\r\n\r\n");
            }
            Send(response, 200, "ARRL Logbook of the World Status Report\r\nGenerated at " + DateTime.UtcNow.ToString("u") + "\r\nfor " + q["login"] + "\r\n\r\n"
                + Field("PROGRAMID", "LoTW") + Field("APP_LoTW_NUMREC", count.ToString()) + "\r\n<eoh>\r\n\r\n" + body + "<APP_LoTW_EOF>\r\n");
        }

        // The DXCC number of a call's country, from the country files the stand-in serves
        // (www.country-files.com): the whole call's entry or its longest prefix in arrlpre3.txt, and
        // that country's number in ADIFCnt.txt. "" when the files do not know the call.
        private static string Dxcc(string dataFolder, string call)
        {
            string files = Path.Combine(dataFolder, "www.country-files.com", "fenvidex");
            if (!File.Exists(Path.Combine(files, "arrlpre3.txt")) || !File.Exists(Path.Combine(files, "ADIFCnt.txt")))
            {
                return "";
            }
            string country = "";
            int longest = 0;
            foreach (string[] row in File.ReadLines(Path.Combine(files, "arrlpre3.txt"), Latin1).Where(l => !l.StartsWith("#")).Select(l => l.Split(',')))
            {
                if (row.Length > 1 && (row[0] == "=" + call || (call.StartsWith(row[0]) && row[0].Length > longest)))
                {
                    country = row[1];
                    longest = row[0] == "=" + call ? int.MaxValue : row[0].Length;
                }
            }
            string[] entity = File.ReadLines(Path.Combine(files, "ADIFCnt.txt"), Latin1).Select(l => l.Split(',')).FirstOrDefault(r => r.Skip(1).Contains(country));
            return entity == null ? "" : entity[0];
        }

        // Each call that has uploaded, with its last upload.
        private static void LoTWUsers(string folder, HttpListenerResponse response)
        {
            StringBuilder csv = new StringBuilder();
            foreach (var user in Load(folder).GroupBy(r => r["APP_OWNER"]).OrderBy(g => g.Key))
            {
                DateTime last = DateTime.ParseExact(user.Max(r => r["APP_RX"]), "yyyyMMddHHmmss", CultureInfo.InvariantCulture);
                csv.Append(user.Key + "," + last.ToString("yyyy-MM-dd,HH:mm:ss") + "\r\n");
            }
            Send(response, 200, csv.ToString());
        }
        #endregion

        #region eQSL
        // accounts.txt: user,password,CALL. The ADIF data opens with the account's own fields.
        private static void EQSLImport(string folder, string adif, HttpListenerResponse response)
        {
            int eoh = adif.IndexOf("<EOH>", StringComparison.OrdinalIgnoreCase);
            Dictionary<string, string> header = Records(eoh < 0 ? "" : adif.Substring(0, eoh) + "<EOR>").FirstOrDefault() ?? new Dictionary<string, string>();
            string[] account = Account(folder, 0, Get(header, "EQSL_USER"));
            if (account == null || account[1] != Get(header, "EQSL_PSWD"))
            {
                Send(response, 200, "<HTML><BODY>Error: No match on eQSL_User/eQSL_Pswd</BODY></HTML>");
                return;
            }
            List<Dictionary<string, string>> records = Records(adif);
            int duplicates;
            int added = Store(folder, account[2].ToUpperInvariant(), records, out duplicates);
            Send(response, 200, "<HTML><BODY>Result: " + added + " out of " + records.Count + " records added<BR>"
                + (duplicates > 0 ? "Bad record: Duplicate<BR>" : "") + "</BODY></HTML>");
        }

        // The inbox: the eQSLs other stations sent to this call, received since RcvdSince.
        private static void EQSLInbox(string folder, NameValueCollection q, HttpListenerResponse response)
        {
            string[] account = Account(folder, 0, q["UserName"]);
            if (account == null || account[1] != q["Password"])
            {
                Send(response, 200, "<HTML><BODY>Error: No such Username/Password found</BODY></HTML>");
                return;
            }
            string call = account[2].ToUpperInvariant();
            string since = q["RcvdSince"] ?? "";
            StringBuilder adif = new StringBuilder("eQSL inbox of " + call + "\r\n" + Field("PROGRAMID", "eQSL.cc DownloadInBox") + "<EOH>\r\n");
            foreach (Dictionary<string, string> card in Load(folder).Where(r => Get(r, "CALL").ToUpperInvariant() == call && string.CompareOrdinal(r["APP_RX"], since) >= 0))
            {
                adif.Append(Field("CALL", card["APP_OWNER"]) + Field("QSO_DATE", Get(card, "QSO_DATE")) + Field("TIME_ON", Get(card, "TIME_ON"))
                    + Field("BAND", Get(card, "BAND")) + Field("MODE", Get(card, "MODE")) + Field("RST_SENT", Get(card, "RST_SENT"))
                    + Field("QSL_SENT", "Y") + Field("QSLMSG", Get(card, "QSLMSG")) + "<EOR>\r\n");
            }
            // Lower case: the file is looked up by the lower-cased path of its request.
            string name = call.Replace('/', '_').ToLowerInvariant() + DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + ".adi";
            string built = Path.Combine(folder, "uploads", "downloadedfiles");
            Directory.CreateDirectory(built);
            File.WriteAllText(Path.Combine(built, name), adif.ToString(), Latin1);
            Send(response, 200, "<HTML><BODY>Your ADIF log file has been built and is ready for download. <A HREF=\"downloadedfiles/" + name + "\">.ADI file</A></BODY></HTML>");
        }
        #endregion

        #region QRZ Logbook and Club Log
        // accounts.txt: api key,CALL.
        private static void QRZApi(string folder, Dictionary<string, string> form, HttpListenerResponse response)
        {
            string[] account = Account(folder, 0, Get(form, "KEY"));
            if (account == null || Get(form, "KEY").Length == 0)
            {
                Send(response, 200, "RESULT=AUTH&REASON=invalid api key&COUNT=0");
                return;
            }
            // Every action other than INSERT is answered with a failure here, unlike the QRZ
            // Logbook API, which also serves actions such as STATUS, FETCH and DELETE.
            if (Get(form, "ACTION").ToUpperInvariant() != "INSERT")
            {
                Send(response, 200, "RESULT=FAIL&REASON=invalid action&COUNT=0");
                return;
            }
            int duplicates;
            int added = Store(folder, account[1].ToUpperInvariant(), Records(Get(form, "ADIF")), out duplicates);
            Send(response, 200, added > 0 ? "RESULT=OK&LOGID=" + DateTime.UtcNow.Ticks + "&COUNT=" + added
                : "RESULT=FAIL&REASON=Unable to add QSO to database: duplicate&COUNT=0");
        }

        // accounts.txt: email,password,CALL.
        private static void ClubLogUpload(string folder, Dictionary<string, string> form, HttpListenerResponse response)
        {
            string[] account = Account(folder, 0, Uri.UnescapeDataString(Get(form, "email")));
            string call = Uri.UnescapeDataString(Get(form, "callsign")).ToUpperInvariant();
            if (account == null || account[1] != Uri.UnescapeDataString(Get(form, "password")) || account[2].ToUpperInvariant() != call || Get(form, "api").Length == 0)
            {
                Send(response, 403, "Login rejected: email, password or callsign not recognised.");
                return;
            }
            int duplicates;
            int added = Store(folder, call, Records(Get(form, "file")), out duplicates);
            Send(response, 200, "Upload accepted: " + added + " QSOs added, " + duplicates + " duplicates.");
        }
        #endregion

        #region Store
        private static string[] Account(string folder, int column, string value)
        {
            string file = Path.Combine(folder, "accounts.txt");
            if (value == null || !File.Exists(file))
            {
                return null;
            }
            return File.ReadAllLines(file).Select(l => l.Split(',').Select(s => s.Trim()).ToArray())
                .FirstOrDefault(a => a.Length > Math.Max(column, 1) && string.Equals(a[column], value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Every record of the host, each with APP_OWNER (the call whose log holds it) and APP_RX
        /// (when it was received, yyyyMMddHHmmss).
        /// </summary>
        private static List<Dictionary<string, string>> Load(string folder)
        {
            List<Dictionary<string, string>> all = new List<Dictionary<string, string>>();
            foreach (string sub in new[] { "log", "uploads" })
            {
                string dir = Path.Combine(folder, sub);
                if (!Directory.Exists(dir))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(dir, "*.adi"))
                {
                    foreach (Dictionary<string, string> r in Records(File.ReadAllText(file, Latin1)))
                    {
                        r["APP_OWNER"] = Path.GetFileNameWithoutExtension(file).ToUpperInvariant();
                        if (!r.ContainsKey("APP_RX"))
                        {
                            r["APP_RX"] = File.GetLastWriteTimeUtc(file).ToString("yyyyMMddHHmmss");
                        }
                        all.Add(r);
                    }
                }
            }
            return all;
        }

        /// <summary>
        /// Adds the records new to this call's log and counts the ones it already holds.
        /// </summary>
        private static int Store(string folder, string call, List<Dictionary<string, string>> records, out int duplicates)
        {
            List<Dictionary<string, string>> held = Load(folder).Where(r => r["APP_OWNER"] == call).ToList();
            StringBuilder text = new StringBuilder();
            duplicates = 0;
            string now = DateTime.UtcNow.ToString("yyyyMMddHHmmss");
            foreach (Dictionary<string, string> r in records)
            {
                if (held.Any(h => Same(h, r) && Get(h, "QSO_DATE") == Get(r, "QSO_DATE") && Time(h).Substring(0, 4) == Time(r).Substring(0, 4)))
                {
                    duplicates++;
                    continue;
                }
                r["APP_RX"] = now;
                held.Add(r);
                foreach (KeyValuePair<string, string> f in r)
                {
                    text.Append(Field(f.Key, f.Value));
                }
                text.Append("<EOR>\r\n");
            }
            Directory.CreateDirectory(Path.Combine(folder, "uploads"));
            File.AppendAllText(Path.Combine(folder, "uploads", call.Replace('/', '_') + ".adi"), text.ToString(), Latin1);
            return records.Count - duplicates;
        }

        private static bool Same(Dictionary<string, string> a, Dictionary<string, string> b)
        {
            return string.Equals(Get(a, "CALL"), Get(b, "CALL"), StringComparison.OrdinalIgnoreCase)
                && string.Equals(Get(a, "BAND"), Get(b, "BAND"), StringComparison.OrdinalIgnoreCase)
                && string.Equals(Get(a, "SUBMODE").Length > 0 ? Get(a, "SUBMODE") : Get(a, "MODE"), Get(b, "SUBMODE").Length > 0 ? Get(b, "SUBMODE") : Get(b, "MODE"), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The other station's record of the same contact: it names the owner of mine, its owner
        /// is the call I worked, same band and mode, times within 30 minutes.
        /// </summary>
        private static bool Confirms(Dictionary<string, string> mine, Dictionary<string, string> theirs)
        {
            if (!string.Equals(Get(theirs, "CALL"), mine["APP_OWNER"], StringComparison.OrdinalIgnoreCase) || theirs["APP_OWNER"] != Get(mine, "CALL").ToUpperInvariant())
            {
                return false;
            }
            Dictionary<string, string> swapped = new Dictionary<string, string>(theirs, StringComparer.OrdinalIgnoreCase);
            swapped["CALL"] = Get(mine, "CALL");
            DateTime a, b;
            return Same(mine, swapped)
                && DateTime.TryParseExact(Get(mine, "QSO_DATE") + Time(mine), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out a)
                && DateTime.TryParseExact(Get(theirs, "QSO_DATE") + Time(theirs), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out b)
                && Math.Abs((a - b).TotalMinutes) <= 30;
        }

        private static string Time(Dictionary<string, string> r)
        {
            return (Get(r, "TIME_ON") + "000000").Substring(0, 6);
        }
        #endregion

        #region ADIF
        /// <summary>
        /// The records after the last &lt;EOH&gt; (or from the start), each field by its upper-case name.
        /// </summary>
        private static List<Dictionary<string, string>> Records(string adif)
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
            adif = adif ?? "";
            int eoh = adif.LastIndexOf("<EOH>", StringComparison.OrdinalIgnoreCase);
            int p = eoh < 0 ? 0 : eoh + 5;
            Dictionary<string, string> record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            while ((p = adif.IndexOf('<', p)) >= 0)
            {
                int close = adif.IndexOf('>', p);
                if (close < 0)
                {
                    break;
                }
                string[] tag = adif.Substring(p + 1, close - p - 1).Split(':');
                p = close + 1;
                int length;
                if (tag[0].ToUpperInvariant() == "EOR")
                {
                    list.Add(record);
                    record = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                }
                else if (tag.Length > 1 && int.TryParse(tag[1], out length) && p + length <= adif.Length)
                {
                    record[tag[0].ToUpperInvariant()] = adif.Substring(p, length);
                    p += length;
                }
            }
            return list;
        }

        private static string Header(string adif, string name)
        {
            int eoh = adif.IndexOf("<EOH>", StringComparison.OrdinalIgnoreCase);
            return Get(Records(eoh < 0 ? "" : adif.Substring(0, eoh) + "<EOR>").FirstOrDefault(), name);
        }

        private static string Field(string name, string value)
        {
            return value.Length == 0 ? "" : "<" + name + ":" + value.Length + ">" + value + "\r\n";
        }

        private static string Get(Dictionary<string, string> r, string name)
        {
            string value;
            return r != null && r.TryGetValue(name, out value) ? value : "";
        }
        #endregion

        #region Requests
        private static string Body(HttpListenerRequest request)
        {
            using (StreamReader reader = new StreamReader(request.InputStream, Latin1))
            {
                return reader.ReadToEnd();
            }
        }

        // application/x-www-form-urlencoded
        private static Dictionary<string, string> Form(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in Body(request).Split('&'))
            {
                string[] kv = pair.Split(new[] { '=' }, 2);
                form[Uri.UnescapeDataString(kv[0].Replace('+', ' '))] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1].Replace('+', ' ')) : "";
            }
            return form;
        }

        // multipart/form-data: each part's name and its content as text.
        private static Dictionary<string, string> Multipart(HttpListenerRequest request)
        {
            Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int b = (request.ContentType ?? "").IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0)
            {
                return form;
            }
            string boundary = "--" + request.ContentType.Substring(b + 9).Trim('"');
            foreach (string part in Body(request).Split(new[] { boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                int name = part.IndexOf("name=\"");
                if (split < 0 || name < 0 || name > split)
                {
                    continue;
                }
                string content = part.Substring(split + 4);
                form[part.Substring(name + 6, part.IndexOf('"', name + 6) - name - 6)] = content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content;
            }
            return form;
        }

        private static void Send(HttpListenerResponse response, int status, string text)
        {
            byte[] bytes = Latin1.GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "text/html; charset=ISO-8859-1";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
        #endregion
    }
}
