// Stand-in for the Stimulsoft report library (not served here): holds the key the program sets.
namespace Stimulsoft.Base
{
    public static class StiLicense
    {
        public static string Key { get; set; }
    }
}
