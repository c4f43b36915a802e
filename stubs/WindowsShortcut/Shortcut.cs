// Stand-in for the WindowsShortcut shell-link library, which can't be had here: Save writes the
// fields as Name=value lines instead of a .lnk file. A missing folder makes Save throw.
namespace WindowsShortcut
{
    using System.IO;

    public class Shortcut
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public string IconLocation { get; set; }
        public string Description { get; set; }

        public void Save(string path)
        {
            File.WriteAllLines(path, new string[] { "Path=" + Path, "Arguments=" + Arguments, "WorkingDirectory=" + WorkingDirectory, "IconLocation=" + IconLocation, "Description=" + Description });
        }
    }
}
