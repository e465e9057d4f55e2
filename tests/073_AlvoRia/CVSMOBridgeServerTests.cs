/*
 * Tests the parts of CVSMOBridgeServer that work without SQL Server: the jobs' not-connected
 * guard, and the conversions from state strings to SMO DatabaseStatus flags and from flags to an
 * online verdict. Each method returns a bool and hands its results and error text back through ref
 * or out parameters.
 */
using System;
using System.Collections.Generic;
using AlvoRia;
using Microsoft.SqlServer.Management.Smo;
using Xunit;

namespace Tests.AlvoRia
{
    public class CVSMOBridgeServerTests
    {
        /// <summary>
        /// A SQL Server data source in host,port form: loopback on port 1, where nothing listens.
        /// </summary>
        private const string Unreachable = "127.0.0.1,1";

        // CVSQLServer.Connect's error path and its finalizer log through 034's EvEventLogger, whose type
        // initializer fails in a process where another test initialized a ManagedLogger from a path;
        // so these jobs are run on a server object that was never connected, and not finalized.
        [Fact]
        public void JobsAskForConnectFirst()
        {
            CVSQLServer server = new CVSQLServer(Unreachable);
            GC.SuppressFinalize(server);
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            string xml = "", error = "";
            Assert.False(bridge.GetDatabases(server, ref xml, ref error));
            Assert.False(bridge.GetLogMarkInfo(server, "<SQLiDA_SQLLogMarkRequest dbName=\"db1\" lsn=\"0\"/>", ref xml, ref error));
            Assert.False(bridge.RunQueryWithResults(server, "select 1", out _, ref error));
            Assert.False(bridge.ShrinkTruncateDatabase(server, "<SQLiDA_ShrinkTruncateDatabaseRequest/>", ref error));
            // Only the error text left by the last job is compared.
            Assert.Equal("Not connected to server. Call connect first.", error);
        }

        [Fact]
        public void StateListNamesTheStatesAndSuspectAlsoCoversShutdownRecoveryPending()
        {
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            List<DatabaseStatus> states = new List<DatabaseStatus>();
            string error = "";
            // Worked case: suspect yields Suspect and Shutdown|RecoveryPending, Offline yields
            // Offline, and the empty and unknown entries add nothing, so three flags come back in
            // that order.
            Assert.True(bridge.ParseStateStringtoGetStates("suspect;Offline;;unknown", ref states, ref error));
            Assert.Equal(new[] { DatabaseStatus.Suspect, DatabaseStatus.Shutdown | DatabaseStatus.RecoveryPending, DatabaseStatus.Offline }, states.ToArray());
        }

        [Fact]
        public void OnlyStatesWithoutTroubleFlagsCountAsOnline()
        {
            CVSMOBridgeServer bridge = new CVSMOBridgeServer();
            bool online = false;
            string error = "";
            // Both calls return true, and the verdict comes back in the ref flag: AutoClosed
            // beside Normal still counts as online, while Standby does not.
            Assert.True(bridge.IsDatabaseOnline(DatabaseStatus.Normal | DatabaseStatus.AutoClosed, ref online, ref error));
            Assert.True(online);
            Assert.True(bridge.IsDatabaseOnline(DatabaseStatus.Normal | DatabaseStatus.Standby, ref online, ref error));
            Assert.False(online);
        }
    }
}
