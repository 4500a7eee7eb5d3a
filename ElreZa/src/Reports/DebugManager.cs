/*
 * Gates console output: MainConsoleWriteLine prints only while DesignReport is true, which Program
 * sets for -designreport.
 */
using System;

namespace Reports
{
    public static class DebugManager
    {
        public static bool DesignReport { get; set; }
        public static void MainConsoleWriteLine(string text)
        {
            if (DesignReport)
            {
                Console.WriteLine(text);
            }
        }
    }

}
