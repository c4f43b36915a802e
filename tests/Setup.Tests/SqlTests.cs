/*
 * Tests the SQL helpers against the sqlserver.py process by reading the statements it logs.
 * ExecuteKillSPid replaces the KillSPid procedure in master, ExecuteSql switches to the named
 * database and runs the text with its parameters, and with no server only ExecuteSql throws.
 */
using System.Data.SqlClient;
using Xunit;

namespace Setup.Tests
{
    public class SqlTests
    {
        [Fact]
        public void ExecuteKillSPid_DropsThenCreatesTheProcedureInMaster()
        {
            using (SqlServerStandIn sql = new SqlServerStandIn())
            {
                InstallerTools.ExecuteKillSPid(sql.ConnString);
                string log = sql.Log;
                int use = log.IndexOf("use [master]"), drop = log.IndexOf("drop procedure [dbo].[KillSPid]"), create = log.IndexOf("CREATE PROCEDURE dbo.KillSPid");
                // Order check: use master, then drop, then create.
                Assert.True(use >= 0 && use < drop && drop < create, log);
            }
        }

        [Fact]
        public void ExecuteSql_RunsInTheDatabase_WithItsParameters()
        {
            using (SqlServerStandIn sql = new SqlServerStandIn())
            {
                InstallerTools.ExecuteSql(sql.ConnString, "SWSchool", "exec KillSPid @dbname", new SqlParameter("@dbname", "SWSchool"));
                Assert.EndsWith("use [SWSchool]\nexec KillSPid @dbname\n@dbname = SWSchool\n", sql.Log);
            }
        }

        [Fact]
        public void WithNoServer_ExecuteSqlThrows_ExecuteKillSPidSwallows()
        {
            string conn;
            // Disposing stops the process, leaving a connection string with nothing listening.
            using (SqlServerStandIn sql = new SqlServerStandIn())
                conn = sql.ConnString;
            InstallerTools.ExecuteKillSPid(conn);
            Assert.Throws<SqlException>(() => InstallerTools.ExecuteSql(conn, "master", "select 1"));
        }
    }
}
