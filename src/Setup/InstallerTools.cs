/*
 * Static helpers for the setup program's install and uninstall steps. They list a directory tree
 * as paths relative to its root, run SQL against a chosen database, and create a stored procedure
 * in master that kills the sessions on a named database. They also write the connection string
 * into web.config, grant IIS_IUSRS rights on folders and files, end a running process by
 * executable path, and add and remove registry entries and shortcuts. State is recorded in the
 * static Run class, whose flags and lists (created target folder, written registry keys, shortcut
 * paths) describe what the install produced.
 */
namespace Setup
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using System.Data.SqlClient;
    using System.Data;
    using Microsoft.Win32;
    using System.Collections.Generic;
    using System.Security.AccessControl;
    using System.Threading;
    using System.Diagnostics;

    internal class InstallerTools
    {
        #region 取本地硬盘上的所有文件名称
        /// <summary>
        /// 取本地硬盘上的所有文件名称。
        /// </summary>
        /// <param name="DirName">目录名称</param>
        /// <param name="Recursion">循环递归目录的时候用的内部参数 调用时 填写NULL</param>
        /// <param name="dirs">所有文件的目录</param>
        /// <param name="files">所有文件的名称</param>
        public static void GetFileSys(string DirName, string Recursion, List<string> dirs, List<string> files)
        {
            // tmpDirName is the path relative to DirName that prefixes each entry; it stays empty
            // on the top-level call.
            string tmpDirName = "";
            DirectoryInfo fatherDir = null;
            // A null Recursion marks the top-level call. Recursive calls pass the subfolder path
            // relative to DirName, for example a\b for DirName\a\b.
            if (Recursion == null)
            {
                fatherDir = new DirectoryInfo(DirName);
            }
            else
            {
                if (DirName != "")
                {
                    tmpDirName = Recursion;
                    fatherDir = new DirectoryInfo(DirName + @"\" + Recursion);
                }
                else
                {
                    tmpDirName = Recursion;
                    // With an empty DirName, the relative path resolves against the process's
                    // current directory.
                    fatherDir = new DirectoryInfo(Recursion);
                }
            }

            //遍历所有目录
            FileSystemInfo[] fsinfos = fatherDir.GetFileSystemInfos();

            //遍历文件或者目录
            foreach (FileSystemInfo tmpFsi in fsinfos)
            {
                //是否文件
                if (tmpFsi is FileInfo)
                {
                    //as FileInfo是FileSystemInfo类转换为FileInfo类
                    FileInfo fi = (FileInfo)tmpFsi;
                    // Files directly under DirName are added by bare name; deeper files get their
                    // relative folder prefix, for example a\x.txt.
                    if (tmpDirName != "")
                        files.Add(tmpDirName + @"\" + fi.Name);     //添加了文件全路径名称
                    else
                        files.Add(fi.Name);
                }
                else       //目录(文件夹)时候
                {
                    DirectoryInfo di = (DirectoryInfo)tmpFsi;       //as DirectoryInfo 是FileSystemInfo类转换为FileInfo类
                    if (tmpDirName != "")
                    {
                        // Each folder is added before its contents are walked, so parent folders
                        // always precede their subfolders in dirs and can be created in list
                        // order.
                        dirs.Add(tmpDirName + @"\" + di.Name);      //添加文件目录  全路径名称
                        GetFileSys(DirName, tmpDirName + @"\" + di.Name, dirs, files);       //递归
                    }
                    else
                    {
                        dirs.Add(di.Name);      //添加文件目录  全路径名称
                        GetFileSys(DirName, di.Name, dirs, files);       //递归
                    }
                }
            }
        }


        /// <summary>
        /// 取本地硬盘上的所有文件名称。
        /// </summary>
        /// <param name="DirName">目录名称</param>
        /// <param name="files">所有文件的名称</param>
        public static void GetFileSys(string DirName, List<string> files)
        {
            // Non-recursive variant: collects only the names of files directly in DirName.
            // Subfolders and their contents are ignored, and no folder list is produced.
            DirectoryInfo fatherDir = new DirectoryInfo(DirName);

            //遍历文件或者目录
            FileSystemInfo[] fsinfos = fatherDir.GetFileSystemInfos();

            //遍历文件或者目录
            foreach (FileSystemInfo tmpFsi in fsinfos)
            {
                //是否文件
                if (tmpFsi is FileInfo)
                {
                    //as FileInfo是FileSystemInfo类转换为FileInfo类
                    FileInfo fi = (FileInfo)tmpFsi;
                    files.Add(fi.Name);     //添加了文件名称
                }                         
            }         
        }
        #endregion

        /// <summary>
        /// 执行SQL语句
        /// </summary>
        /// <param name="ConnString">连接字符串</param>
        /// <param name="DatabaseName">数据库名称</param>
        /// <param name="Sql">SQL语句</param>
        /// <param name="Parameters">参数</param>
        public static void ExecuteSql(string ConnString, string DatabaseName, string Sql, params SqlParameter[] Parameters)
        {
            // Connects with ConnString and then switches to DatabaseName, so the connection string
            // need not name the target database. Parameters may be empty when the SQL has no
            // placeholders.
            using (SqlConnection conn = new SqlConnection(ConnString))
            {
                SqlCommand st = new SqlCommand(Sql, conn);
                st.Parameters.AddRange(Parameters);
                st.Connection.Open();
                st.Connection.ChangeDatabase(DatabaseName);
                try
                {
                    st.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    st.Connection.Close();
                }
            }
        }

        /// <summary>
        /// 创建杀死PID的过程
        /// </summary>
        /// <param name="ConnString">连接字符串</param>
        public static void ExecuteKillSPid(string ConnString)
        {
            // A failure in either step is caught by the outer handler and ignored, so the method
            // returns normally even when KillSPid could not be created.
            try
            {
                // The drop and the create are sent as two commands because CREATE PROCEDURE must
                // be the only statement in its batch. Dropping first lets the create succeed when
                // an older KillSPid already exists.
                string tmpsql = @"
if exists (select * from dbo.sysobjects where id = object_id(N'[dbo].[KillSPid]') and OBJECTPROPERTY(id, N'IsProcedure') = 1)
drop procedure [dbo].[KillSPid]";

                SqlConnection conn = new SqlConnection(ConnString);
                SqlCommand st = new SqlCommand(tmpsql, conn);
                st.Connection.Open();
                st.Connection.ChangeDatabase("master");
                try
                {
                    st.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    st.Connection.Close();
                }

                // KillSPid opens a cursor over the sysprocesses rows whose dbid matches @dbname
                // and issues KILL for each spid it fetches. The name parameter is varchar(20).
                tmpsql = @"CREATE PROCEDURE dbo.KillSPid
(
 @dbname varchar(20) --数据库的名称
)
AS
BEGIN
 DECLARE @sql nvarchar(500)
 DECLARE @spid int
 SET @sql='declare getspid cursor for select spid from sysprocesses where dbid=db_id('''+@dbname+''')'
 EXECUTE (@sql)
 OPEN getspid
 FETCH NEXT FROM getspid INTO @spid
 WHILE @@fetch_status<>-1
  BEGIN
   EXECUTE('kill '+@spid)
   FETCH NEXT FROM getspid INTO @spid
  END
 CLOSE getspid
 DEALLOCATE getspid
END";

                conn = new SqlConnection(ConnString);
                st = new SqlCommand(tmpsql, conn);
                st.Connection.Open();
                // The procedure is created in master, outside the database whose sessions it ends.
                st.Connection.ChangeDatabase("master");
                try
                {
                    st.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    st.Connection.Close();
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// 写入web.config
        /// </summary>
        /// <param name="Server"></param>
        /// <param name="Database"></param>
        public static void SetWebConfig(string Server, string Uid, string Password, string Database)
        {
            try
            {
                // Creates the install folder if it is missing and sets Run.IsCreateTargetPath, so
                // the flag is true only when this step made the folder.
                if (!Directory.Exists(Run.TargetPath))
                {
                    Directory.CreateDirectory(Run.TargetPath);
                    Run.IsCreateTargetPath = true;
                }
                // TargetPath is joined without a separator, so it must end with a backslash; for
                // example, D:\Site\ gives D:\Site\web.config.
                string path = Run.TargetPath + "web.config";
                WebConfig wc = new WebConfig(path);
                wc.GetConnectionStrings("SWSchool_ConnectionString");
                // Format arguments run Server, Database, Uid, Password, unlike the parameter
                // order. SetWebConfig(".", "u", "p", "db") writes Server = .;Database = db;uid =
                // u;pwd =p.
                wc.SetConnectionStringsNode("SWSchool_ConnectionString", string.Format(@"Server = {0};Database = {1};uid = {2};pwd ={3}", Server, Database, Uid, Password));
                wc.Save();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 加权限
        /// </summary>
        /// <param name="DirectoryPath"></param>
        public static void AddDirectorySecurity(string DirectoryPath)
        {
            try
            {
                // A missing folder is a no-op, and any error is swallowed, so callers cannot tell
                // whether rights were granted.
                if (Directory.Exists(DirectoryPath))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(DirectoryPath);
                    if ((dirInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // Clears only the ReadOnly bit and keeps the other attributes.
                        dirInfo.Attributes &= ~FileAttributes.ReadOnly;     //读写权限
                    }

                    DirectorySecurity dirSec = dirInfo.GetAccessControl();
                    // The first rule grants Modify on the folder itself and, through
                    // ContainerInherit, on its subfolders.
                    dirSec.AddAccessRule(new FileSystemAccessRule("IIS_IUSRS", FileSystemRights.Modify, InheritanceFlags.ContainerInherit, PropagationFlags.None, AccessControlType.Allow));
                    // The second rule is InheritOnly with object and container inheritance. It
                    // does not apply to the folder itself but gives Modify to every file and
                    // subfolder beneath it, so the two rules together cover the whole tree.
                    FileSystemAccessRule FileInherit = new FileSystemAccessRule("IIS_IUSRS",
                            FileSystemRights.Modify, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit,
                            PropagationFlags.InheritOnly, AccessControlType.Allow);
                    dirSec.AddAccessRule(FileInherit);

                    // Nothing changes on disk until the edited ACL is written back here.
                    dirInfo.SetAccessControl(dirSec);
                }
            }
            catch
            {

            }
        }

        /// <summary>
        ///加权限
        /// </summary>
        /// <param name="FilePath"></param>
        public static void AddFileSecurity(string FilePath)
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    FileInfo fileInfo = new FileInfo(FilePath);
                    if ((fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        fileInfo.Attributes &= ~FileAttributes.ReadOnly;     //读写权限
                    }

                    FileSecurity fileSec = fileInfo.GetAccessControl();
                    // Files get Read only, while folders get Modify; the rule has no inheritance
                    // flags because a file has no children.
                    fileSec.AddAccessRule(new FileSystemAccessRule("IIS_IUSRS", FileSystemRights.Read, AccessControlType.Allow));
                    fileInfo.SetAccessControl(fileSec);
                }
            }
            catch
            {
                
            }
        }

        #region 安装
        /// <summary>
        /// 创建开始菜单快捷方式
        /// </summary>
        public static void CreateProgramsShortcut()
        {
            // The flag is set before any shortcut work, so it is true even if creating the
            // shortcuts throws. UnInstallData.Save runs after the shortcut paths have been
            // appended to Run.ProgramsShortcuts.
            Run.IsCreateProgramsShortcut = true;

            //创建开始菜单快捷方式
            Shortcut.CreateProgramsShortcut();

            //保存卸载信息
            UnInstallData.Save();
        }

        /// <summary>
        /// 在注册表中加入信息
        /// </summary>
        public static void WriteRegistryKey()
        {
            // Both keys are recorded in Run.RegistryKeys before anything is written, so the list
            // names them even if a later write fails. The key name is SoftName and VersionID
            // joined with no separator.
            RegistryKeyInfo key = new RegistryKeyInfo();
            key.Type = RegistryType.HKEY_CURRENT_USER;
            key.ParentPath = @"Software";
            key.Key = string.Format("{0}{1}", Config.SoftName, Config.VersionID);
            Run.RegistryKeys.Add(key);

            key = new RegistryKeyInfo();
            key.Type = RegistryType.HKEY_LOCAL_MACHINE;
            key.ParentPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            key.Key = string.Format("{0}{1}", Config.SoftName, Config.VersionID);
            Run.RegistryKeys.Add(key);

            //写注册表当前用户
            RegistryKey r = Registry.CurrentUser.CreateSubKey(string.Format(@"Software\{0}{1}", Config.SoftName, Config.VersionID));
            r.SetValue("Version", Config.VersionID);
            // UnXmlPath points at UnInstall.config in the install folder, and UpdateMinute stores
            // 2 * 60 = 120.
            r.SetValue("UnXmlPath", Run.TargetPath + "UnInstall.config");
            r.SetValue("UpdateMinute", 2 * 60);         //更新周期,单位分钟
            r.Close();

            //写注册表卸载信息
            r = Registry.LocalMachine.CreateSubKey(string.Format(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\{0}{1}", Config.SoftName, Config.VersionID));
            r.SetValue("DisplayIcon", Run.TargetPath + @"Images\ICO.ico");
            // The display name puts a space between the name and the version, while the key name
            // has none.
            r.SetValue("DisplayName", string.Format("{0} {1}", Config.SoftName, Config.VersionID));
            r.SetValue("UninstallString", Run.TargetPath + @"UnInstall.exe");
            r.Close();

            // IsWriteRegistry becomes true only after both keys were written and closed; an
            // earlier exception leaves it false.
            Run.IsWriteRegistry = true;
        }
        /// <summary>
        /// 删除安装时创建的启动项
        /// </summary>
        public static void DeleteRun()
        {
            RegistryKey HKLM = Registry.LocalMachine;
            // Opens the machine-wide Run key as writable and removes the value named by name,
            // version and the Update suffix. With throwOnMissingValue false, DeleteValue does not
            // throw if the value is absent.
            RegistryKey run = HKLM.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            if (run.GetValue(string.Format("{0}{1}Update", Config.SoftName, Config.VersionID)) != null)
            {
                run.DeleteValue(string.Format("{0}{1}Update", Config.SoftName, Config.VersionID), false);
            }
            run.Close();
            HKLM.Close();
        }

        /// <summary>
        /// 刷新杀死
        /// </summary>
        /// <param name="path"></param>
        public static void KillProcess(string path)
        {
            // Compares each process's main module path with path, ignoring case through ToLower.
            // Processes whose MainModule cannot be read throw and are skipped by the empty catch.
            Process[] pro = Process.GetProcesses();
            foreach (Process p in pro)
            {
                try
                {
                    if (p.MainModule.FileName.ToLower() == path.ToLower())
                    {
                        // Only the first match is ended. The method waits for it to exit, sleeps
                        // 2000 ms and returns, and finally still disposes that process object.
                        p.Kill();
                        p.WaitForExit();
                        p.Close();
                        Thread.Sleep(2 * 1000);
                        return;
                    }
                }
                catch
                {

                }
                finally
                {
                    p.Dispose();
                }
            }
        }
        #endregion

        #region 卸载时调用函数
        /// <summary>
        /// 删除关于本系统的注册表
        /// </summary>
        public static void DeleteRegistryKey()
        {
            // CreateSubKey opens the parent key, creating it if absent. DeleteSubKey then throws
            // if the product key is missing or has subkeys, so this must run only after
            // WriteRegistryKey.
            RegistryKey r = Registry.CurrentUser.CreateSubKey(@"Software");
            r.DeleteSubKey(string.Format("{0}{1}", Config.SoftName, Config.VersionID));
            r.Close();

            r = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            r.DeleteSubKey(string.Format("{0}{1}", Config.SoftName, Config.VersionID));
            r.Close();
        }
        #endregion
    }
}
