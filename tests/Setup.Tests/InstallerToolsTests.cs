/*
 * xUnit tests of InstallerTools against the real file system and registry. Each test gets a new
 * instance and so a fresh Run state and an unused target folder from Fresh.Target. They cover
 * listing the source tree, removing the Run registry value, ending a process by its file,
 * rewriting the web.config connection string, and creating the programs shortcuts together with
 * UnInstall.config.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using Xunit;

namespace Setup.Tests
{
    public class InstallerToolsTests
    {
        private readonly string target = Fresh.Target();

        [Fact]
        public void GetFileSys_ListsTheTreeRelative_AndTheFlatFileNames()
        {
            Directory.CreateDirectory(target + "sub/deep");
            File.WriteAllText(target + "a.txt", "");
            File.WriteAllText(target + "sub/b.txt", "");
            File.WriteAllText(target + "sub/deep/c.txt", "");
            List<string> dirs = new List<string>(), files = new List<string>(), flat = new List<string>();
            // The four-argument form walks the whole tree and reports paths relative to the root
            // with backslashes; the two-argument form lists only the file names directly in that
            // folder.
            InstallerTools.GetFileSys(target, null, dirs, files);
            InstallerTools.GetFileSys(target + "sub", flat);
            // Files are sorted before comparing; folders are compared as returned, parent before
            // child.
            files.Sort();
            Assert.Equal(new[] { "sub", @"sub\deep" }, dirs);
            Assert.Equal(new[] { "a.txt", @"sub\b.txt", @"sub\deep\c.txt" }, files);
            Assert.Equal(new[] { "b.txt" }, flat);
        }

        [Fact]
        public void DeleteRun_RemovesTheUpdateValue()
        {
            string name = Config.SoftName + Config.VersionID + "Update";
            Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").SetValue(name, "x");
            InstallerTools.DeleteRun();
            Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run").GetValue(name));
        }

        [Fact]
        public void KillProcess_EndsTheProcessStartedFromTheFile()
        {
            Directory.CreateDirectory(target);
            // A copy of sleep, so the running process is tied to a file inside the target folder.
            File.Copy("/bin/sleep", target + "sleep");
            Process p = Process.Start(target + "sleep", "60");
            InstallerTools.KillProcess(target + "sleep");
            Assert.True(p.WaitForExit(5000));
        }

        [Fact]
        public void SetWebConfig_ChangesOnlyTheConnectionString()
        {
            Directory.CreateDirectory(target);
            File.WriteAllText(target + "web.config", "<configuration><connectionStrings><add name=\"Other\" connectionString=\"o\" />"
                + "<add name=\"SWSchool_ConnectionString\" connectionString=\"old\" /></connectionStrings></configuration>");
            InstallerTools.SetWebConfig("srv", "sa", "pw", "db");
            WebConfig config = new WebConfig(target + "web.config");
            // Arguments go in as server, user, password, database but come out in Server,
            // Database, uid, pwd order.
            Assert.Equal("Server = srv;Database = db;uid = sa;pwd =pw", config.GetConnectionStrings("SWSchool_ConnectionString"));
            Assert.Equal("o", config.GetConnectionStrings("Other"));
            // The folder existed, so SetWebConfig must not mark it as created for Rollback.
            Assert.False(Run.IsCreateTargetPath);
        }

        [Fact]
        public void SetWebConfig_OnAMissingFolder_CreatesItAndANewFile()
        {
            InstallerTools.SetWebConfig("srv", "sa", "pw", "db");
            // Fresh.Target never creates the folder, so this call must create it and set the flag.
            Assert.True(Run.IsCreateTargetPath);
            Assert.Equal("Server = srv;Database = db;uid = sa;pwd =pw", new WebConfig(target + "web.config").GetConnectionStrings("SWSchool_ConnectionString"));
        }

        [Fact]
        public void CreateProgramsShortcut_WritesTheShortcutsAndUnInstallConfig()
        {
            Directory.CreateDirectory(target);
            Run.InstallFiles.Add("SignIn.exe");
            // Seeded so UnInstall.config has an entry in each checked list.
            Run.RegistryKeys.Add(new RegistryKeyInfo { Type = RegistryType.HKEY_LOCAL_MACHINE, ParentPath = "SOFTWARE", Key = "k" });
            InstallerTools.CreateProgramsShortcut();
            string shortcut = Shortcut.GetPath(ShortcutType.ProgramsShortcut);
            Assert.Contains("Path=" + target + "SignIn.exe", File.ReadAllLines(shortcut));
            Assert.True(File.Exists(Shortcut.GetPath(ShortcutType.ProgramsUnInstall)));
            XmlDocument doc = new XmlDocument();
            doc.Load(target + "UnInstall.config");
            Assert.Equal(shortcut, doc.SelectSingleNode("/UnInstall/ProgramsShortcuts/Item").InnerText);
            Assert.Equal("SignIn.exe", doc.SelectSingleNode("/UnInstall/InstallFiles/Item").InnerText);
            Assert.Equal("2", doc.SelectSingleNode("/UnInstall/RegistryKeys/RegistryKey/@Type").Value);
            Shortcut.DeleteProgramsShortcut();
            // Deleting the programs shortcut also removes the programs folder.
            Assert.False(Directory.Exists(Run.ProgramsPath));
        }
    }
}
