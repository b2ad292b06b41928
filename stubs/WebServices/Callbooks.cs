/*
 * Stand-in for the call-book services the program looks calls up in: QRZ XML (xmldata.qrz.com),
 * HamQTH (www.hamqth.com), HamCall (hamcall.net), HamDB (api.hamdb.org), Callook (callook.info)
 * and the program's own CallData (www.contactlog.example/calldata). Each answers from the call
 * data file data/callbook.txt, in the form the program's parser for that service reads; the
 * services that sign in check data/callbook-accounts.txt and hand out session keys held here.
 * Pictures and biography pages are files under data/xmldata.qrz.com/ (served by FileSite).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Text;

namespace ZalleDor.WebServices
{
    static class Callbooks
    {
        // Session key -> "service|user"; a key is good only for the service that issued it.
        private static readonly Dictionary<string, string> Sessions = new Dictionary<string, string>();

        #region Answer
        /// <summary>
        /// Answers the request when it is one of the call-book services; false leaves it to FileSite.
        /// </summary>
        public static bool Answer(string dataFolder, HttpListenerRequest request, HttpListenerResponse response)
        {
            string host = request.Url.Host.ToLowerInvariant();
            string path = Uri.UnescapeDataString(request.Url.AbsolutePath);
            Dictionary<string, string> query = Query(request.Url.Query);
            string[] parts = path.Trim('/').Split('/');
            string text;
            if (host == "xmldata.qrz.com" && path.StartsWith("/xml/"))
            {
                text = Qrz(dataFolder, query);
            }
            else if (host == "www.hamqth.com" && path == "/xml.php")
            {
                text = HamQth(dataFolder, query);
            }
            else if (host == "hamcall.net" && path == "/call")
            {
                Send(response, "application/octet-stream", HamCallRaw(dataFolder, query));
                return true;
            }
            else if (host == "api.hamdb.org" && parts.Length >= 2 && parts[1] == "xml")
            {
                text = HamDb(dataFolder, parts[0]);
            }
            else if (host == "callook.info" && parts.Length == 2 && parts[1] == "xml")
            {
                text = Callook(dataFolder, parts[0]);
            }
            else if (host == "www.contactlog.example" && path == "/calldata/lookup")
            {
                text = CallData(dataFolder, Get(query, "call"), Get(query, "country"));
            }
            else
            {
                return false;
            }
            Send(response, "text/xml; charset=utf-8", Encoding.UTF8.GetBytes(text));
            return true;
        }

        private static void Send(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.StatusCode = 200;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// QRZ separates its parameters with ';', the others with '&amp;'.
        /// </summary>
        private static Dictionary<string, string> Query(string query)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string pair in query.TrimStart('?').Split('&', ';'))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    values[Uri.UnescapeDataString(pair.Substring(0, equals))] = Uri.UnescapeDataString(pair.Substring(equals + 1).Replace('+', ' '));
                }
            }
            return values;
        }

        private static string Get(Dictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : "";
        }
        #endregion

        #region Data
        /// <summary>
        /// The record of a call from callbook.txt (header line names the columns), or null.
        /// </summary>
        private static Dictionary<string, string> Find(string dataFolder, string call)
        {
            string[] lines = File.ReadAllLines(Path.Combine(dataFolder, "callbook.txt"));
            string[] names = null;
            foreach (string line in lines)
            {
                if (line.Length == 0 || line.StartsWith("#"))
                {
                    continue;
                }
                string[] fields = line.Split('|');
                if (names == null)
                {
                    names = fields;
                }
                else if (fields[0].Equals(call.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    Dictionary<string, string> record = new Dictionary<string, string>();
                    for (int i = 0; i < names.Length; i++)
                    {
                        record[names[i]] = i < fields.Length ? fields[i] : "";
                    }
                    return record;
                }
            }
            return null;
        }

        private static bool PasswordRight(string dataFolder, string service, string user, string password)
        {
            foreach (string line in File.ReadAllLines(Path.Combine(dataFolder, "callbook-accounts.txt")))
            {
                string[] fields = line.Split('|');
                if (fields.Length == 3 && fields[0] == service && fields[1].Equals(user, StringComparison.OrdinalIgnoreCase) && fields[2] == password)
                {
                    return true;
                }
            }
            return false;
        }

        private static string NewSession(string service, string user)
        {
            string key = Guid.NewGuid().ToString("N");
            lock (Sessions)
            {
                // Keys are never removed from Sessions, so a key issued here stays good until the
                // program ends. The real QRZ and HamQTH sessions expire after a while; here the
                // timeout and expired errors come only for a key that was never issued.
                Sessions[key] = service + "|" + user;
            }
            return key;
        }

        private static bool SessionValid(string service, string key)
        {
            lock (Sessions)
            {
                string owner;
                return Sessions.TryGetValue(key, out owner) && owner.StartsWith(service + "|");
            }
        }

        /// <summary>
        /// &lt;tag&gt;value&lt;/tag&gt; for each column named, leaving out empty ones as the services do.
        /// </summary>
        private static string Xml(Dictionary<string, string> record, params string[] tagsAndColumns)
        {
            StringBuilder xml = new StringBuilder();
            for (int i = 0; i < tagsAndColumns.Length; i += 2)
            {
                string value = record[tagsAndColumns[i + 1]];
                if (value.Length > 0)
                {
                    xml.Append("<" + tagsAndColumns[i] + ">" + SecurityElement.Escape(value) + "</" + tagsAndColumns[i] + ">");
                }
            }
            return xml.ToString();
        }
        #endregion

        #region Services
        private static string Qrz(string dataFolder, Dictionary<string, string> query)
        {
            const string head = "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n<QRZDatabase version=\"1.34\">";
            string user = Get(query, "username");
            if (user.Length > 0)
            {
                if (!PasswordRight(dataFolder, "qrz", user, Get(query, "password")))
                {
                    return head + "<Session><Error>Error: Username/password incorrect</Error></Session></QRZDatabase>";
                }
                return head + "<Session><Key>" + NewSession("qrz", user) + "</Key><Count>0</Count></Session></QRZDatabase>";
            }
            string key = Get(query, "s");
            if (!SessionValid("qrz", key))
            {
                return head + "<Session><Error>Session Timeout</Error></Session></QRZDatabase>";
            }
            string call = Get(query, "callsign");
            Dictionary<string, string> r = Find(dataFolder, call);
            if (r == null)
            {
                return head + "<Session><Error>Not found: " + SecurityElement.Escape(call.ToUpperInvariant()) + "</Error><Key>" + key + "</Key></Session></QRZDatabase>";
            }
            string fname = (r["FNAME"] + " " + r["MI"]).Trim();
            string media = "";
            if (File.Exists(Path.Combine(dataFolder, "xmldata.qrz.com", "pictures", r["CALL"] + ".png")))
            {
                media += "<image>https://xmldata.qrz.com/pictures/" + r["CALL"] + ".png</image>";
            }
            if (File.Exists(Path.Combine(dataFolder, "xmldata.qrz.com", "bio", r["CALL"] + ".html")))
            {
                media += "<bio>https://xmldata.qrz.com/bio/" + r["CALL"] + ".html</bio>";
            }
            return head + "<Callsign>" + Xml(r, "call", "CALL") + (fname.Length > 0 ? "<fname>" + SecurityElement.Escape(fname) + "</fname>" : "")
                + Xml(r, "name", "NAME", "addr1", "ADDR1", "addr2", "CITY", "state", "STATE", "zip", "ZIP", "country", "COUNTRY", "lat", "LAT", "lon", "LON",
                    "grid", "GRID", "county", "COUNTY", "class", "CLASS") + media
                + "</Callsign><Session><Key>" + key + "</Key><Count>1</Count></Session></QRZDatabase>";
        }

        private static string HamQth(string dataFolder, Dictionary<string, string> query)
        {
            const string head = "<?xml version=\"1.0\"?>\n<HamQTH version=\"2.7\" xmlns=\"https://www.hamqth.com\">";
            string user = Get(query, "u");
            if (user.Length > 0)
            {
                if (!PasswordRight(dataFolder, "hamqth", user, Get(query, "p")))
                {
                    return head + "<session><error>Wrong user name or password</error></session></HamQTH>";
                }
                return head + "<session><session_id>" + NewSession("hamqth", user) + "</session_id></session></HamQTH>";
            }
            if (!SessionValid("hamqth", Get(query, "id")))
            {
                return head + "<session><error>Session does not exist or expired</error></session></HamQTH>";
            }
            Dictionary<string, string> r = Find(dataFolder, Get(query, "callsign"));
            if (r == null)
            {
                return head + "<session><error>Callsign not found</error></session></HamQTH>";
            }
            string fullName = string.Join(" ", new string[] { r["FNAME"], r["NAME"] }).Trim();
            return head + "<search>" + Xml(r, "callsign", "CALL", "nick", "NICK") + "<adr_name>" + SecurityElement.Escape(fullName) + "</adr_name>"
                + Xml(r, "adr_street1", "ADDR1", "adr_city", "CITY", "adr_zip", "ZIP", "adr_country", "COUNTRY", "us_state", "STATE", "us_county", "COUNTY",
                    "grid", "GRID", "latitude", "LAT", "longitude", "LON") + "</search></HamQTH>";
        }

        /// <summary>
        /// HamCall's raw record: each field is one byte naming it (182 and up) followed by its text,
        /// all ISO-8859-1. The field numbers are the ones the program's reader picks out.
        /// </summary>
        private static byte[] HamCallRecord(Dictionary<string, string> r)
        {
            Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
            List<byte> raw = new List<byte>();
            object[] fields = { 182, "CLASS", 184, "FNAME", 185, "MI", 186, "NAME", 187, "SUFFIX", 188, "ADDR1", 191, "CITY", 192, "STATE",
                193, "ZIP", 198, "COUNTY", 200, "LAT", 201, "LON", 202, "GRID", 216, "TENTEN", 218, "IOTA", 219, "FISTS" };
            for (int i = 0; i < fields.Length; i += 2)
            {
                raw.Add((byte)(int)fields[i]);
                // Text stays below the field numbers, so a field ends where the next one begins.
                foreach (byte b in latin1.GetBytes(r[(string)fields[i + 1]]))
                {
                    raw.Add(b > 181 ? (byte)'?' : b);
                }
            }
            return raw.ToArray();
        }

        private static byte[] HamCallRaw(string dataFolder, Dictionary<string, string> query)
        {
            if (!PasswordRight(dataFolder, "hamcall", Get(query, "username"), Get(query, "password")))
            {
                return Encoding.ASCII.GetBytes("Error: username or password incorrect");
            }
            string call = Get(query, "callsign");
            Dictionary<string, string> r = Find(dataFolder, call);
            if (r == null)
            {
                return Encoding.ASCII.GetBytes("Not found: " + call.ToUpperInvariant());
            }
            return HamCallRecord(r);
        }

        private static string HamDb(string dataFolder, string call)
        {
            Dictionary<string, string> r = Find(dataFolder, call);
            // HamDB holds the FCC and Canadian licences.
            if (r == null || (r["COUNTRY"] != "USA" && r["COUNTRY"] != "Canada"))
            {
                return "<hamdb version=\"1.0\"><callsign><call>NOT_FOUND</call></callsign><messages><status>NOT_FOUND</status></messages></hamdb>";
            }
            // The status is fixed at A for every record in this stub, while HamDB reports each
            // licence's own status.
            return "<hamdb version=\"1.0\"><callsign>" + Xml(r, "call", "CALL", "class", "CLASS") + "<status>A</status>"
                + Xml(r, "grid", "GRID", "lat", "LAT", "lon", "LON", "fname", "FNAME", "mi", "MI", "name", "NAME", "suffix", "SUFFIX",
                    "addr1", "ADDR1", "addr2", "CITY", "state", "STATE", "zip", "ZIP", "country", "COUNTRY")
                + "</callsign><messages><status>OK</status></messages></hamdb>";
        }

        private static string Callook(string dataFolder, string call)
        {
            Dictionary<string, string> r = Find(dataFolder, call);
            // Callook holds the FCC licences only.
            if (r == null || r["COUNTRY"] != "USA")
            {
                return "<callook><status>INVALID</status></callook>";
            }
            string name = string.Join(" ", new string[] { r["FNAME"], r["MI"], r["NAME"], r["SUFFIX"] }).Replace("  ", " ").Trim().ToUpperInvariant();
            // Every record here is answered as type PERSON, with empty previous and trustee parts.
            // Callook also returns club licences, with type CLUB and the trustee's call and name.
            return "<callook><status>VALID</status><type>PERSON</type><current>" + Xml(r, "callsign", "CALL", "operClass", "CLASS")
                + "</current><previous/><trustee><callsign/><name/></trustee><name>" + SecurityElement.Escape(name) + "</name><address>"
                + Xml(r, "line1", "ADDR1") + "<line2>" + SecurityElement.Escape(r["CITY"] + ", " + r["STATE"] + " " + r["ZIP"]) + "</line2></address><location>"
                + Xml(r, "latitude", "LAT", "longitude", "LON", "gridsquare", "GRID") + "</location></callook>";
        }

        /// <summary>
        /// The program's own call data: a call known in the country asked for (any country when
        /// none is given).
        /// </summary>
        private static string CallData(string dataFolder, string call, string country)
        {
            Dictionary<string, string> r = Find(dataFolder, call);
            if (r == null || (country.Length > 0 && !r["COUNTRY"].Equals(country, StringComparison.OrdinalIgnoreCase)))
            {
                return "<calldata><error>Not found: " + SecurityElement.Escape(call.ToUpperInvariant()) + "</error></calldata>";
            }
            return "<calldata><record>" + Xml(r, "call", "CALL", "fname", "FNAME", "name", "NAME", "nickname", "NICK", "suffix", "SUFFIX", "grid", "GRID",
                "addr1", "ADDR1", "addr2", "CITY", "state", "STATE", "country", "COUNTRY") + "</record></calldata>";
        }
        #endregion
    }
}
