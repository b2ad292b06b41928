/*
 * Key/value settings store behind the program's XML settings files (Settings.xml,
 * CommonSettings.xml, ColorAndFontSettings.xml, column order and width files, ...). A writer fills
 * a fresh instance with UpdateUserPreferences and saves it; a reader loads a file and asks for
 * each value by key. Keys are matched without regard to letter case, because readers and writers
 * spell some keys differently ("FormForecolor" / "FormForeColor", "UserTabOnlighthouseOption").
 * File layout:
 *   <UserPreferences>
 *     <Preference Key="UserBand" Value="20" />
 *   </UserPreferences>
 * Keys are attributes, not element names, because some keys are numbers or hold spaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ZalleDor
{
    internal class UserPreferencesGeneric
    {
        #region Fields
        // The entries in the order they were added or read; Length is the number of settings.
        public KeyValuePair<string, string>[] preferenceData = new KeyValuePair<string, string>[0];
        #endregion

        #region Read And Write Values
        /// <summary>
        /// The value stored under key, or defaultValue when the key is absent.
        /// </summary>
        public string GetUserPerferences(string key, string defaultValue = "")
        {
            int index = IndexOfKey(key);
            if (index < 0)
            {
                return defaultValue;
            }
            return preferenceData[index].Value;
        }

        /// <summary>
        /// Stores value under key, replacing an earlier value of the same key. A null value is kept
        /// as an empty string, which is what a reader then gets back.
        /// </summary>
        public void UpdateUserPreferences(string key, string value)
        {
            KeyValuePair<string, string> entry = new KeyValuePair<string, string>(key, value ?? "");
            int index = IndexOfKey(key);
            if (index < 0)
            {
                Array.Resize(ref preferenceData, preferenceData.Length + 1);
                index = preferenceData.Length - 1;
            }
            preferenceData[index] = entry;
        }

        private int IndexOfKey(string key)
        {
            for (int i = 0; i < preferenceData.Length; i++)
            {
                if (string.Equals(preferenceData[i].Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
        #endregion

        #region Files
        /// <summary>
        /// Replaces the entries with those of the file. A missing or malformed file throws; the
        /// callers report it.
        /// </summary>
        public void LoadSettingsFile(string filePath)
        {
            // Read through a stream: XDocument.Load(string) takes the path as a URI, which
            // misreads names holding '#' or '%'.
            XDocument doc;
            using (FileStream stream = File.OpenRead(filePath))
            {
                doc = XDocument.Load(stream);
            }
            preferenceData = doc.Root.Elements("Preference")
                .Select(e => new KeyValuePair<string, string>((string)e.Attribute("Key") ?? "", (string)e.Attribute("Value") ?? ""))
                .ToArray();
        }

        /// <summary>
        /// Writes every entry to filePath, replacing the file. Failures throw; the callers report
        /// them.
        /// </summary>
        public void SaveSettingsFile(string filePath)
        {
            XDocument doc = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("UserPreferences",
                    preferenceData.Select(p => new XElement("Preference", new XAttribute("Key", p.Key), new XAttribute("Value", p.Value)))));
            doc.Save(filePath);
        }
        #endregion
    }
}
