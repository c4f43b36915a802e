/*
 * Fixed setup strings exposed through read-only static properties. Static initializers set the
 * backing fields, nothing reassigns them, and every read returns the same value.
 */
namespace Setup
{
    class Config
    {
        private static string _SoftName = "SignIn";
        private static string _VersionID = "2.0";
        private static string _ProgramsUpdate = "Update";
        private static string _ProgramsHelp = "Help";
        private static string _ProgramsUnInstall = "UnInstall";

        public static string SoftName { get { return _SoftName; } }
        public static string VersionID { get { return _VersionID; } }
        public static string ProgramsUpdate { get { return _ProgramsUpdate; } }
        public static string ProgramsHelp { get { return _ProgramsHelp; } }
        public static string ProgramsUnInstall { get { return _ProgramsUnInstall; } }
    }
}
