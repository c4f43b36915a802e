/*
 * Drives SetupForm through its wizard as a user would, with Run state reset for each test. A 100
 * ms timer closes every window opened during the test other than the form, so blocking message
 * boxes return and are counted. The tests cover the field checks on the first two pages, a full
 * install against the sqlserver.py process followed by Finish and Rollback, and a failed install
 * that rolls back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Setup.Tests
{
    public class SetupFormTests : IDisposable
    {
        private readonly SetupForm form = new SetupForm();
        private readonly string target = Fresh.Target();
        /// <summary>
        /// A Windows Forms timer ticks through the message loop, which keeps running inside a modal
        /// MessageBox.
        /// </summary>
        private readonly Timer closer = new Timer { Interval = 100 };
        private readonly HashSet<Form> messages = new HashSet<Form>();
        // Mono 把设计器的根窗体留在 OpenForms 里:只算测试中打开的窗体
        private readonly List<Form> before = Application.OpenForms.Cast<Form>().ToList();

        public SetupFormTests()
        {
            // Relative paths used during the install then resolve against the test binaries
            // folder.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            // The desktop shortcut step writes into this folder, which a test machine may lack.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            // The trailing slash is dropped so the folder handler appends one backslash: /tmp/d/
            // becomes /tmp/d\.
            form.txtPath.Text = target.TrimEnd('/');
            form.txtServer.Text = "127.0.0.1";
            form.txtUid.Text = "sa";
            form.txtPassword.Text = "pw";
            form.txtDatabase.Text = "SWSchool";
            closer.Tick += delegate
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Except(before).Where(f => f != form).ToList())
                {
                    box.Close();
                    messages.Add(box);
                }
            };
            closer.Start();
        }

        public void Dispose()
        {
            closer.Dispose();
            form.Dispose();
        }

        [Fact]
        public void Opens_OnTheFolderPage_AndEmptyFieldsKeepTheirPage()
        {
            form.Show();
            Assert.Equal(3, form.wizard.Pages.Count);
            Assert.Equal(0, form.wizard.PageIndex);
            form.txtPath.Text = "";
            form.wizard.Next();
            Assert.Equal(0, form.wizard.PageIndex);
            form.txtPath.Text = "/tmp/x";
            form.wizard.Next();
            Assert.Equal(@"/tmp/x\", Run.TargetPath);
            // A blank database trims to empty, so page 1 is kept.
            form.txtDatabase.Text = " ";
            form.wizard.Next();
            Assert.Equal(1, form.wizard.PageIndex);
            Assert.Equal(2, messages.Count);
            form.wizard.Cancel();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void Install_DoesEachStep_FinishCloses_RollbackUndoes()
        {
            using (SqlServerStandIn sql = new SqlServerStandIn())
            {
                // Host,port form, so the connection reaches the script's port.
                form.txtServer.Text = "127.0.0.1," + sql.Port;
                form.Show();
                form.wizard.Next();
                // The second Next shows the install page, which runs the whole install before Next
                // returns.
                form.wizard.Next();
                Assert.True(File.Exists(target + "Images/ICO.ico"), form.txtLog.Text);
                Assert.Equal($"Server = 127.0.0.1,{sql.Port};Database = SWSchool;uid = sa;pwd =pw",
                    new WebConfig(target + "web.config").GetConnectionStrings("SWSchool_ConnectionString"));
                Assert.Contains("@dbname = SWSchool\n@disk = " + Run.TargetPath + @"DataBase\SWSchool.bak", sql.Log);
                Assert.Equal(Run.TargetPath + "UnInstall.config", Registry.CurrentUser.OpenSubKey(@"Software\SignIn2.0").GetValue("UnXmlPath"));
                string desktop = Shortcut.GetPath(ShortcutType.DesktopShortcut);
                Assert.True(File.Exists(desktop));
                Assert.True(File.Exists(Shortcut.GetPath(ShortcutType.ProgramsShortcut)));
                Assert.Contains(desktop, File.ReadAllText(target + "UnInstall.config"));
                Assert.False(form.wizard.BackEnabled);
                // Next on the last page raises FinishClick, which closes the form.
                form.wizard.Next();
                Assert.True(form.IsDisposed);

                // The Run flags outlive the form, so Rollback still undoes the finished install.
                form.Rollback();
                Assert.False(File.Exists(desktop));
                Assert.False(File.Exists(Shortcut.GetPath(ShortcutType.ProgramsShortcut)));
                Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\SignIn2.0"));
                Assert.Null(Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\SignIn2.0"));
                Assert.False(Directory.Exists(target));
            }
        }

        [Fact]
        public void FailedInstall_RollsBack_AndLeavesBackEnabled()
        {
            // The script is stopped when the using block ends, so nothing answers on that port and
            // the restore step's ExecuteSql throws.
            using (SqlServerStandIn stopped = new SqlServerStandIn())
                form.txtServer.Text = "127.0.0.1," + stopped.Port;
            form.wizard.Next();
            form.wizard.Next();
            Assert.Contains("安装失败", form.txtLog.Text);
            Assert.False(Directory.Exists(target));
            Assert.False(Run.IsCreateTargetPath);
            Assert.Empty(Run.InstallFiles);
            // Back stays enabled, so the user can return and change settings.
            Assert.True(form.wizard.BackEnabled);
        }
    }
}
