/*
 * A three-page setup window: folder, database, then install. The folder page's handler stores the
 * chosen folder in Run.TargetPath, the database page's handler checks the required fields, and
 * showing the last page runs Install. Install performs named steps in order and logs each one; the
 * first exception stops the rest, and Rollback undoes what the Run flags record as created.
 */
namespace Setup
{
    using System;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using Gui.Wizard;

    /// <summary>
    /// 安装窗口:安装目录、数据库、安装三页
    /// </summary>
    internal class SetupForm : Form
    {
        internal Wizard wizard = new Wizard();
        internal TextBox txtPath = new TextBox();
        internal CheckBox chkDesktop = new CheckBox();
        internal TextBox txtServer = new TextBox();
        internal TextBox txtUid = new TextBox();
        internal TextBox txtPassword = new TextBox();
        internal TextBox txtDatabase = new TextBox();
        internal TextBox txtLog = new TextBox();

        public SetupForm()
        {
            Text = Config.SoftName + " " + Config.VersionID + " 安装";
            ClientSize = new Size(520, 380);
            // The default already ends in a backslash, so the folder handler keeps it as typed.
            txtPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\" + Config.SoftName + Config.VersionID + "\\";
            chkDesktop.Text = "创建桌面快捷方式";
            chkDesktop.Checked = true;
            txtPassword.UseSystemPasswordChar = true;
            txtLog.Multiline = true;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;

            WizardPage pagePath = NewPage("安装目录", new string[] { "安装目录:", "" }, txtPath, chkDesktop);
            WizardPage pageDatabase = NewPage("数据库", new string[] { "服务器:", "用户名:", "密码:", "数据库:" }, txtServer, txtUid, txtPassword, txtDatabase);
            WizardPage pageInstall = NewPage("安装", new string[] { "" }, txtLog);
            txtLog.Height = 200;
            pagePath.CloseFromNext += PagePath_CloseFromNext;
            pageDatabase.CloseFromNext += PageDatabase_CloseFromNext;
            // Runs on arrival at the last page, after Wizard.Next has shown it.
            pageInstall.ShowFromNext += delegate { Install(); };
            wizard.FinishClick += delegate { Run.CloseOwner(this); };
            wizard.CancelClick += delegate { Run.CloseOwner(this); };
            wizard.Dock = DockStyle.Fill;
            wizard.Pages.AddRange(new WizardPage[] { pagePath, pageDatabase, pageInstall });
            wizard.PageIndex = 0;
            Controls.Add(wizard);
        }

        /// <summary>新建一页:标题栏,下面每行一个说明和一个控件</summary>
        private static WizardPage NewPage(string title, string[] labels, params Control[] controls)
        {
            WizardPage page = new WizardPage();
            // Needs at least as many labels as controls; extra labels are ignored. Rows sit 30
            // pixels apart below the 56-pixel header, each label 3 pixels lower than its control,
            // so row 2 puts the label at y 143 and the control at y 140.
            for (int i = 0; i < controls.Length; i++)
            {
                Label label = new Label();
                label.Text = labels[i];
                label.Location = new Point(20, 83 + i * 30);
                label.AutoSize = true;
                controls[i].Location = new Point(120, 80 + i * 30);
                controls[i].Width = 360;
                page.Controls.Add(label);
                page.Controls.Add(controls[i]);
            }
            Header header = new Header();
            header.Title = title;
            page.Controls.Add(header);
            return page;
        }

        private void PagePath_CloseFromNext(object sender, PageEventArgs e)
        {
            string path = txtPath.Text.Trim();
            if (path == "")
            {
                MessageBox.Show("请输入安装目录。", Text);
                // Setting the target back to the current index keeps the wizard on this page.
                e.PageIndex = wizard.PageIndex;
                return;
            }
            // Always stored with one trailing backslash: /tmp/x becomes /tmp/x\ as the form test
            // checks.
            Run.TargetPath = path.EndsWith("\\") ? path : path + "\\";
        }

        private void PageDatabase_CloseFromNext(object sender, PageEventArgs e)
        {
            // User name and password may stay empty; only server and database are required.
            if (txtServer.Text.Trim() == "" || txtDatabase.Text.Trim() == "")
            {
                MessageBox.Show("请输入服务器和数据库。", Text);
                e.PageIndex = wizard.PageIndex;
            }
        }

        /// <summary>安装,每步的结果显示在页上;失败时回滚</summary>
        internal void Install()
        {
            txtLog.Clear();
            try
            {
                // Order matters: the restore reads the backup from the copied files, and the
                // permission step touches the web.config written just before it.
                Step("复制文件", CopyFiles);
                Step("写入 web.config", delegate { InstallerTools.SetWebConfig(txtServer.Text, txtUid.Text, txtPassword.Text, txtDatabase.Text); });
                Step("还原数据库", RestoreDatabase);
                Step("设置权限", delegate { InstallerTools.AddDirectorySecurity(Run.TargetPath); InstallerTools.AddFileSecurity(Run.TargetPath + "web.config"); });
                Step("写入注册表", InstallerTools.WriteRegistryKey);
                if (chkDesktop.Checked)
                    Step("创建桌面快捷方式", delegate { Shortcut.CreateDesktopShortcut(); Run.IsCreateDesktopShortcut = true; });
                Step("创建开始菜单快捷方式", InstallerTools.CreateProgramsShortcut);
                txtLog.AppendText("安装完成。");
                // Back is disabled only after every step succeeds; on failure it keeps the enabled
                // state PageIndex gave page 2, letting the user return.
                wizard.BackEnabled = false;
            }
            catch (Exception ex)
            {
                Rollback();
                txtLog.AppendText(Environment.NewLine + "安装失败:" + ex.Message + Environment.NewLine + "请返回修改设置后重试。");
            }
        }

        private void Step(string name, Action step)
        {
            txtLog.AppendText(name + "……");
            // If the step throws, the done text is skipped, so the log ends with the failed step's
            // name before the failure message.
            step();
            txtLog.AppendText("完成" + Environment.NewLine);
        }

        private static void CopyFiles()
        {
            // Fills InstallDirs and InstallFiles with paths relative to the source, as the
            // GetFileSys test shows, e.g. sub\deep and sub\deep\c.txt.
            InstallerTools.GetFileSys(Run.InstallSoursePath, null, Run.InstallDirs, Run.InstallFiles);
            if (!Directory.Exists(Run.TargetPath))
            {
                Directory.CreateDirectory(Run.TargetPath);
                // Marked only when this run created the folder, so Rollback deletes no folder that
                // was already there.
                Run.IsCreateTargetPath = true;
            }
            foreach (string dir in Run.InstallDirs)
                Directory.CreateDirectory(Run.TargetPath + dir);
            foreach (string file in Run.InstallFiles)
                File.Copy(Run.InstallSoursePath + file, Run.TargetPath + file, true);
        }

        private void RestoreDatabase()
        {
            string conn = string.Format(@"Server = {0};uid = {1};pwd ={2}", txtServer.Text, txtUid.Text, txtPassword.Text);
            // Drops and recreates the KillSPid procedure in master, as SqlTests check, so it
            // exists for the exec below; with no server it throws nothing.
            InstallerTools.ExecuteKillSPid(conn);
            InstallerTools.ExecuteSql(conn, "master", "exec KillSPid @dbname", new SqlParameter("@dbname", txtDatabase.Text));
            InstallerTools.ExecuteSql(conn, "master", "restore database @dbname from disk = @disk with replace",
                new SqlParameter("@dbname", txtDatabase.Text), new SqlParameter("@disk", Run.TargetPath + @"DataBase\SWSchool.bak"));
        }

        /// <summary>按创建标记撤销已做的安装</summary>
        internal void Rollback()
        {
            if (Run.IsCreateDesktopShortcut)
                Shortcut.DeleteDesktopShortcut();
            if (Run.IsCreateProgramsShortcut)
                Shortcut.DeleteProgramsShortcut();
            if (Run.IsWriteRegistry)
                InstallerTools.DeleteRegistryKey();
            if (Run.IsCreateTargetPath)
                Directory.Delete(Run.TargetPath, true);
            // Resetting flags and clearing lists keeps a second Rollback, or a later Install, from
            // acting on stale entries.
            Run.IsCreateDesktopShortcut = Run.IsCreateProgramsShortcut = Run.IsWriteRegistry = Run.IsCreateTargetPath = false;
            Run.InstallDirs.Clear();
            Run.InstallFiles.Clear();
            Run.DesktopShortcuts.Clear();
            Run.ProgramsShortcuts.Clear();
            Run.RegistryKeys.Clear();
        }
    }
}
