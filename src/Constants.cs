/*
 * The program's name and version as shown in the title bar and the About menu, and as compared
 * with the version list on the web site when looking for updates.
 */
namespace ZalleDor
{
    public class Constants
    {
        // Dotted numbers, as StringFunctions.VersionCompare compares them part by part.
        public const string ProgramVersion = "7.0";
    }
}
