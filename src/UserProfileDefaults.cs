/*
 * Creates the program's data folders under the user's profile: on Windows under the roaming
 * application-data folder, on Linux under $HOME/.config (HOME is read directly, so a run with HOME
 * pointing at a fresh folder starts from an empty profile).
 */
using System;
using System.IO;

namespace ZalleDor
{
    internal class UserProfileDefaults
    {
        /// <summary>
        /// Creates subPath (e.g. "Telvalin\FENVIDEX Software\ACLog") under the profile's data
        /// folder when missing and returns its full path without a trailing separator, or "ERROR"
        /// when the folder cannot be made.
        /// </summary>
        public static string CreateUserProfileDataDirectories(string subPath)
        {
            try
            {
                string profileData;
                if (ApplicationPath.IsLinux)
                {
                    profileData = Path.Combine(Environment.GetEnvironmentVariable("HOME"), ".config");
                }
                else
                {
                    profileData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                }

                string relative = subPath.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar).Trim(Path.DirectorySeparatorChar);
                string fullPath = Path.Combine(profileData, relative);
                Directory.CreateDirectory(fullPath);
                return fullPath;
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Unable to create the folder " + subPath + " in your user profile.\r\n\r\n" + ex.Message, "Error Creating Folder", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return "ERROR";
            }
        }
    }
}
