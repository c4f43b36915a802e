/*
 * Shared test helpers: Fresh resets the static Run state and picks a new target folder, and
 * SqlServerStandIn runs sqlserver.py with python3 on a free loopback port, logging to a temp file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// Run 的状态是静态的:测试逐个运行
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Setup.Tests
{
    static class Fresh
    {
        /// <summary>清空 Run 的标记和列表,返回一个尚不存在的安装目录</summary>
        public static string Target()
        {
            Run.IsCreateTargetPath = Run.IsCreateDesktopShortcut = Run.IsCreateProgramsShortcut = Run.IsWriteRegistry = false;
            Run.InstallDirs = new List<string>();
            Run.InstallFiles = new List<string>();
            Run.DesktopShortcuts = new List<string>();
            Run.ProgramsShortcuts = new List<string>();
            Run.RegistryKeys = new List<RegistryKeyInfo>();
            // A GUID in N format under the temp folder, ending in /; the folder itself is not
            // created.
            Run.TargetPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + "/";
            return Run.TargetPath;
        }
    }

    /// <summary>stubs/sqlserver.py,在空闲端口上</summary>
    sealed class SqlServerStandIn : IDisposable
    {
        public readonly int Port;
        public readonly string LogPath = Path.GetTempFileName();
        private readonly Process process;

        public SqlServerStandIn()
        {
            // Port 0 makes the system pick a free port, which is read back and released for the
            // script.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sqlserver.py");
            process = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" {Port} \"{LogPath}\"") { UseShellExecute = false });
            // Waits up to 50 tries of 100 ms for the script to accept connections; if it never
            // does, the constructor returns anyway.
            for (int i = 0; i < 50; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
        }

        /// <summary>
        /// No database: callers name it per statement, as RestoreDatabase does.
        /// </summary>
        public string ConnString => $"Server = 127.0.0.1,{Port};uid = sa;pwd =pw";
        public string Log => File.ReadAllText(LogPath);

        public void Dispose()
        {
            process.Kill();
            // Waiting for the exit means the process is gone when Dispose returns.
            process.WaitForExit();
        }
    }
}
