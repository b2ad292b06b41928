/*
 * Shared print settings, starting at row and column 1 with the call sign included.
 */
namespace ZalleDor
{
    class PrinterVariables
    {
        public static double StartRow = 1.0;
        public static double StartColumn = 1.0;
        public static string Comment = "";
        public static bool IncludeCall = true;
    }
}
