/*
 * Reads and writes the program's plain text files (lists, band plan, watch list, edit marker
 * files) line by line.
 */
using System.Collections.Generic;
using System.IO;

namespace ZalleDor
{
    public static class FileFunctions
    {
        /// <summary>
        /// The lines of the file; with skipBlankLines, empty or blank lines are left out so list
        /// parsers never see an empty record. A missing file throws to the caller.
        /// </summary>
        public static List<string> ReadAsciiFile(string filePath, bool skipBlankLines)
        {
            List<string> lines = new List<string>();
            foreach (string line in File.ReadAllLines(filePath))
            {
                if (skipBlankLines && line.Trim().Length == 0)
                {
                    continue;
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Writes the text as it is; overwrite replaces the file, otherwise the text is appended.
        /// </summary>
        public static void WriteAsciiFile(string data, string filePath, bool overwrite)
        {
            if (overwrite)
            {
                File.WriteAllText(filePath, data);
            }
            else
            {
                File.AppendAllText(filePath, data);
            }
        }
    }
}
