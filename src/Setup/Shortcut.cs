/*
 * Builds fixed shortcut paths for the desktop and a Start menu program group, creates .lnk files
 * that point into Run.TargetPath, and deletes them again. Creation records each saved path in
 * Run.ProgramsShortcuts or Run.DesktopShortcuts and stores the group folder in Run.ProgramsPath.
 * Deletion later uses that path to remove the folder once it is empty.
 */
namespace Setup
{
    using System;
    using System.IO;
    using System.Windows.Forms;

    internal class Shortcut
    {
        /// <summary>
        /// 获取路径
        /// </summary>
        /// <param name="ps">快捷方式类型</param>
        /// <returns></returns>
        public static string GetPath(ShortcutType ps)
        {
            string path = null;
            // This group name must match appName in CreateProgramsShortcut, which creates the
            // folder that the Start menu paths point into.
            string group = "晨光ID卡考勤";

            switch (ps)
            {
                case ShortcutType.DesktopShortcut:
                    path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + "\\晨光ID卡考勤工具 v2.0.lnk";
                    break;
                case ShortcutType.ProgramsShortcut:
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + group + "\\晨光ID卡考勤工具 v2.0.lnk";
                    break;
                case ShortcutType.ProgramsUnInstall:
                    path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + group + "\\卸载程序.lnk";
                    break;
            }

            // Stays null for any ShortcutType not matched above.
            return path;
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="SavePath">保存路径</param>
        public static void CreateShortcut(string SavePath)
        {
            // The default shortcut targets SignIn.exe in the install folder and uses the same file
            // for its icon.
            CreateShortcut(SavePath, Run.TargetPath + "SignIn.exe", Run.TargetPath + "SignIn.exe", "");
        }

        /// <summary>
        /// 创建快捷方式
        /// </summary>
        /// <param name="SavePath">保存路径</param>
        /// <param name="Target">目标路径</param>
        /// <param name="IcoPath">ico路径</param>
        /// <param name="Description">关于</param>
        public static void CreateShortcut(string SavePath, string Target, string IcoPath, string Description)
        {
            try
            {
                WindowsShortcut.Shortcut shortcut = new WindowsShortcut.Shortcut();
                shortcut.Path = Target;
                shortcut.Arguments = "";
                // The working directory is the target's folder, so D:\Site\SignIn.exe gives
                // D:\Site. Arguments is always empty.
                shortcut.WorkingDirectory = Path.GetDirectoryName(Target);
                shortcut.IconLocation = IcoPath;
                shortcut.Description = Description;
                shortcut.Save(SavePath);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// 创建程序启动快方式
        /// </summary>
        public static void CreateProgramsShortcut()
        {
            string appName = "晨光ID卡考勤";

            //快捷方式目录
            string path = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + "\\" + appName;
            // Creates the group folder first because the shortcuts are saved inside it;
            // CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(path);
            Run.ProgramsPath = path;
            string sp = "";

            //快捷方式
            sp = Shortcut.GetPath(ShortcutType.ProgramsShortcut);
            CreateShortcut(sp, Run.TargetPath + "SignIn.exe", Run.TargetPath + "SignIn.exe", "");
            // Each path is recorded only after its save returned, so the list holds only shortcuts
            // that were written.
            Run.ProgramsShortcuts.Add(sp);

            //卸载程序
            sp = Shortcut.GetPath(ShortcutType.ProgramsUnInstall);
            CreateShortcut(sp, Run.TargetPath + "UnInstall.exe", Run.TargetPath + "UnInstall.exe", "");
            Run.ProgramsShortcuts.Add(sp);
        }

        /// <summary>
        /// 创建桌面快捷方式
        /// </summary>
        public static void CreateDesktopShortcut()
        {
            //桌面快捷方式
            string sp = Shortcut.GetPath(ShortcutType.DesktopShortcut);
            CreateShortcut(sp);
            Run.DesktopShortcuts.Add(sp);
        }

        /// <summary>
        /// 删除程序启动方式快捷
        /// </summary>
        public static void DeleteProgramsShortcut()
        {
            string path = Shortcut.GetPath(ShortcutType.ProgramsShortcut);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
            path = Shortcut.GetPath(ShortcutType.ProgramsUnInstall);
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            path = Run.ProgramsPath;
            if (Directory.Exists(path))
            {
                // The group folder is deleted only when it is empty, so anything else left in it
                // is kept and the recursive flag never removes contents.
                if (Directory.GetFiles(path).Length == 0 && Directory.GetDirectories(path).Length == 0)
                {
                    Directory.Delete(path, true);
                }
            }
        }

        /// <summary>
        /// 删除桌面快捷方式
        /// </summary>
        public static void DeleteDesktopShortcut()
        {
            // Uses the fixed path from GetPath rather than Run.DesktopShortcuts, so it also works
            // in a process that never created the shortcut.
            string path = Shortcut.GetPath(ShortcutType.DesktopShortcut);
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }
    }
}
