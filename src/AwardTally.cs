/*
 * AwardTally: counts the log for the award and list windows. A key (state, county, country,
 * grid...) is worked once any contact holds it and confirmed once any of those contacts has
 * QSL received "Y", the rule the New!/Need C! labels use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ZalleDor
{
    public static class AwardTally
    {
        /// <summary>
        /// Contacts and confirmed contacts per key, keys upper-cased and trimmed. Contacts with an
        /// empty key are left out.
        /// </summary>
        public static Dictionary<string, int[]> Count(Func<VariablesQSORecord, string> key)
        {
            Dictionary<string, int[]> counts = new Dictionary<string, int[]>();
            foreach (VariablesQSORecord qso in QSOList.QSOlist)
            {
                string k = (key(qso) ?? "").Trim().ToUpper();
                if (k.Length == 0)
                {
                    continue;
                }
                int[] c;
                if (!counts.TryGetValue(k, out c))
                {
                    c = new int[2];
                    counts.Add(k, c);
                }
                c[0]++;
                if (qso.fldQSLR == "Y")
                {
                    c[1]++;
                }
            }
            return counts;
        }

        /// <summary>
        /// Lists each item with its contacts and confirmed contacts in three columns. With items
        /// null the list holds the keys the log has. Returns the summary line.
        /// </summary>
        public static string Fill(ListView lv, IEnumerable<string> items, Func<VariablesQSORecord, string> key)
        {
            Dictionary<string, int[]> counts = Count(key);
            List<string> list = (items ?? counts.Keys.OrderBy(x => x)).Where(x => !string.IsNullOrEmpty(x)).ToList();
            int worked = 0;
            int confirmed = 0;
            lv.BeginUpdate();
            lv.Items.Clear();
            foreach (string item in list)
            {
                int[] c;
                counts.TryGetValue(item.Trim().ToUpper(), out c);
                c = c ?? new int[2];
                if (c[0] > 0) { worked++; }
                if (c[1] > 0) { confirmed++; }
                lv.Items.Add(new ListViewItem(new string[] { item, c[0] == 0 ? "" : c[0].ToString(), c[1] == 0 ? "" : c[1].ToString() }));
            }
            lv.EndUpdate();
            return "Worked " + worked + (items == null ? "" : " of " + list.Count) + ", confirmed " + confirmed;
        }

        /// <summary>
        /// A details list filling its window, with the given column headers.
        /// </summary>
        public static ListView NewList(params string[] headers)
        {
            ListView lv = new ListView();
            lv.Dock = DockStyle.Fill;
            lv.FullRowSelect = true;
            lv.GridLines = true;
            lv.View = View.Details;
            ListviewManager.SetHeaders(lv, headers);
            return lv;
        }
    }
}
