/*
 * Where the program runs from and the file operations the program uses. Paths may be written
 * with backslashes as on Windows; under Mono on Linux MONO_IOMAP=all maps them, and
 * LinuxForwardSlashes turns them into '/' where a path leaves the program (folder names,
 * arguments for outside programs).
 */
using System;
using System.IO;

namespace ZalleDor
{
    public static class ApplicationPath
    {
        #region " Platform                              "
        /// <summary>
        /// The folder of the program, ending in a separator, so a file name can be appended.
        /// </summary>
        public static string AppPath
        {
            get
            {
                string path = AppDomain.CurrentDomain.BaseDirectory;
                if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    path += Path.DirectorySeparatorChar;
                }
                return path;
            }
        }

        public static bool IsLinux
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.Unix || Environment.OSVersion.Platform == PlatformID.MacOSX;
            }
        }

        private static bool? isWine;

        /// <summary>
        /// Running under Wine: Windows is reported, and Wine leaves its own registry key.
        /// </summary>
        public static bool IsWine
        {
            get
            {
                if (isWine == null)
                {
                    isWine = false;
                    if (!IsLinux)
                    {
                        try
                        {
                            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"Software\Wine"))
                            {
                                isWine = key != null;
                            }
                        }
                        catch (Exception)
                        {
                            // No readable registry: not Wine.
                        }
                    }
                }
                return isWine.Value;
            }
        }

        /// <summary>
        /// On Linux backslashes become '/'. force converts on any platform: under Wine the OS is
        /// reported as Windows but paths handed to Linux programs still need '/'.
        /// </summary>
        public static string LinuxForwardSlashes(string path, bool force)
        {
            if (IsLinux || force)
            {
                return path.Replace('\\', '/');
            }
            return path;
        }
        #endregion

        #region " Files and folders                     "
        public static bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public static bool DirectoryExists(string path)
        {
            return Directory.Exists(path);
        }

        /// <summary>
        /// Replaces the target if it exists (backups, Save As, Settings.bak).
        /// </summary>
        public static void CopyFile(string from, string to)
        {
            File.Copy(from, to, true);
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public static void RenameFile(string from, string to)
        {
            File.Move(from, to);
        }
        #endregion
    }
}
