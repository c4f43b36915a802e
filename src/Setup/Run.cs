/*
 * Static state shared by the setup steps: the install folder, flags for what the install created,
 * and lists of installed files, folders, shortcut paths and registry keys. Install helpers append
 * to these lists and set the flags as they work, and removal code reads them back, such as the
 * program-group folder path used to delete that folder. All of it lives for the life of the
 * process and starts empty or false.
 */
namespace Setup
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing.Imaging;

    internal class Run
    {        
        /// <summary>
        /// Closes f and then each form up its Owner chain; with A owning B owning C, CloseOwner(C)
        /// closes C, B and A in that order. Owner is read before Close, so the next link is
        /// captured first.
        /// </summary>
        public static void CloseOwner(Form f)
        {
            if (f != null)
            {
                Form owner = f.Owner;
                f.Close();
                if (owner != null)
                {
                    CloseOwner(owner);
                }
            }
        }

        #region 安装路径
        /// <summary>
        /// Empty until set. Callers concatenate file names directly onto it, so it must end with a
        /// path separator.
        /// </summary>
        private static string _TargetPath = "";
        public static string TargetPath
        {
            get
            {
                return Run._TargetPath;
            }
            set
            {
                Run._TargetPath = value;
            }
        }

        public static string InstallSoursePath
        {
            get
            {
                // A relative path, so it resolves against the process's current directory.
                return @"SourceFiles\";
            }
        }
        #endregion

        #region 创建标记
        /// <summary>
        /// Flags start false and are set by the step that did the work; for example, SetWebConfig
        /// sets this one only when it created the folder.
        /// </summary>
        private static bool _IsCreateTargetPath = false;
        /// <summary>是否创建了安装目录</summary>
        public static bool IsCreateTargetPath
        {
            get
            {
                return Run._IsCreateTargetPath;
            }
            set
            {
                Run._IsCreateTargetPath = value;
            }
        }

        private static bool _IsCreateDesktopShortcut = false;
        /// <summary>是否创建了桌面快捷方式</summary>
        public static bool IsCreateDesktopShortcut
        {
            get
            {
                return Run._IsCreateDesktopShortcut;
            }
            set
            {
                Run._IsCreateDesktopShortcut = value;
            }
        }

        private static bool _IsCreateProgramsShortcut = false;
        /// <summary>是否创建了开始菜单快捷方式</summary>
        public static bool IsCreateProgramsShortcut
        {
            get
            {
                return Run._IsCreateProgramsShortcut;
            }
            set
            {
                Run._IsCreateProgramsShortcut = value;
            }
        }

        private static bool _IsWriteRegistry = false;
        /// <summary>是否注册表中写入信息</summary>
        public static bool IsWriteRegistry
        {
            get
            {
                return Run._IsWriteRegistry;
            }
            set
            {
                Run._IsWriteRegistry = value;
            }
        }
        #endregion

        #region 疯功能安装函数
        /// <summary>
        /// Each list is a shared instance. The setters replace the instance, so code holding the
        /// earlier list no longer sees later additions.
        /// </summary>
        private static List<string> _InstallFiles = new List<string>();
        /// <summary>保存需要安装的文件(全部文件)</summary>
        public static List<string> InstallFiles
        {
            get
            {
                return Run._InstallFiles;
            }
            set
            {
                Run._InstallFiles = value;
            }
        }

        private static List<string> _InstallDirs = new List<string>();
        /// <summary>保存需要安装的目录(全部目录)</summary>
        public static List<string> InstallDirs
        {
            get
            {
                return Run._InstallDirs;
            }
            set
            {
                Run._InstallDirs = value;
            }
        }

        private static List<string> _DesktopShortcuts = new List<string>();
        /// <summary>保存桌面快捷方式路径列表</summary>
        public static List<string> DesktopShortcuts
        {
            get
            {
                return Run._DesktopShortcuts;
            }
            set
            {
                Run._DesktopShortcuts = value;
            }
        }

        /// <summary>
        /// Shortcut.CreateProgramsShortcut appends two paths here: the program shortcut and the
        /// uninstall shortcut.
        /// </summary>
        private static List<string> _ProgramsShortcuts = new List<string>();
        /// <summary>保存程序启动方式快捷方式路径列表</summary>
        public static List<string> ProgramsShortcuts
        {
            get
            {
                return Run._ProgramsShortcuts;
            }
            set
            {
                Run._ProgramsShortcuts = value;
            }
        }

        /// <summary>
        /// WriteRegistryKey adds two entries here, one per hive, before it writes them.
        /// </summary>
        private static List<RegistryKeyInfo> _RegistryKeys = new List<RegistryKeyInfo>();
        /// <summary>保存注册表项列表</summary>
        public static List<RegistryKeyInfo> RegistryKeys
        {
            get
            {
                return Run._RegistryKeys;
            }
            set
            {
                Run._RegistryKeys = value;
            }
        }

        /// <summary>
        /// Set by Shortcut.CreateProgramsShortcut and read by DeleteProgramsShortcut. While it is
        /// empty, the group folder is not removed, since Directory.Exists("") is false.
        /// </summary>
        private static string _ProgramsPath = "";
        public static string ProgramsPath
        {
            get
            {
                return Run._ProgramsPath;
            }
            set
            {
                Run._ProgramsPath = value;
            }
        }
        #endregion
    }
}
