using System;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Xunit;

namespace AppServerComBridge.Tests
{
    public class AppServerComProxyTests
    {
        /// <summary>
        /// Pauses the stand-in and shortens the proxy's timeout, so that its next call times out
        /// after the request is sent; the stand-in resumes a second later and then answers it.
        /// </summary>
        static Task TimeOutNextCall(StandIn server, AppServerComProxy proxy)
        {
            // Reads the proxy's private field "com" by reflection to lower its OperationTimeout.
            // If that field is renamed or stops being an IContextChannel, every test that uses
            // this helper fails here.
            var channel = (IContextChannel)typeof(AppServerComProxy).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(proxy);
            channel.OperationTimeout = TimeSpan.FromMilliseconds(500);
            // STOP freezes the process, so the request gets no answer within 500 ms. The returned
            // task sends CONT after 1000 ms, and callers wait on it before their using block
            // disposes the server.
            server.Signal("STOP");
            return Task.Delay(1000).ContinueWith(delay => server.Signal("CONT"));
        }

        [Fact]
        public void CallBeforeSetAppserverRaisesComException()
        {
            var proxy = new AppServerComProxy();
            // Set_Appserver was never called, and the test expects this case to arrive as
            // COMException.
            Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLoginAcceptsTheUserAndRejectsAWrongPassword()
        {
            using (var server = new StandIn())
            {
                var proxy = new AppServerComProxy();
                proxy.Set_Appserver("localhost:" + server.Port, "KNmPcctsWCF");
                object dataOut;
                string error;
                Assert.Equal(0, proxy.ProgramLogin(new object[] { StandIn.User, StandIn.Password }, out dataOut, out error));
                Assert.Equal(new object[] { StandIn.User }, (object[])dataOut);
                Assert.Equal(1, proxy.ProgramLogin(new object[] { StandIn.User, "wrong" }, out dataOut, out error));
                Assert.Contains("rejected", error);
            }
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServersClock()
        {
            using (var server = new StandIn())
                Assert.InRange(server.Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQLRunsInTheAssignedCompany()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                // The company set on this session is echoed as the first item of EjecutarSQL's
                // answer, before the SQL text. The return value 1 is the number of items sent.
                proxy.AsignaEmpresa(new object[] { "07" });
                object dataOut;
                string error;
                Assert.Equal(1, proxy.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
                Assert.Equal(new object[] { "07", "SELECT 1" }, (object[])dataOut);
                var resumed = TimeOutNextCall(server, proxy);
                // After the timeout, the proxy is expected to raise COMException whose message
                // names TimeoutException.
                Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => proxy.EjecutarSQL(new object[] { "INSERT" }, out dataOut, out error)).Message);
                resumed.Wait();
            }
        }

        [Fact]
        public void ActualizarSalidasRecordsTheProgramsExit()
        {
            using (var server = new StandIn())
            {
                server.Connect().ActualizarSalidas("NMPROG");
                Assert.Contains(StandIn.User, server.WaitFor("NMPROG"));
            }
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesEachProgramsCommand()
        {
            using (var server = new StandIn())
            {
                object dataOut;
                server.Connect().BuscarPathProgramaArreglo(new object[] { "NM1", "NM2" }, "-p", "A", "U9", out dataOut);
                // Each program code becomes "code.exe params type user". For example, "NM1" with
                // "-p", "A", "U9" gives "NM1.exe -p A U9".
                Assert.Equal(new object[] { "NM1.exe -p A U9", "NM2.exe -p A U9" }, (object[])dataOut);
            }
        }

        [Fact]
        public void GenerarRMTWritesTheCompanysClockFile()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                proxy.AsignaEmpresa(new object[] { "07" });
                Assert.Equal(3, proxy.GenerarRMT(new object[] { "a", "b", "c" }));
                Assert.Equal(new[] { "a", "b", "c" }, File.ReadAllLines(Path.Combine(server.Folder, "07.rmt")));
            }
        }

        [Fact]
        public void GenericSendsTheItemsAndGivesTheAnswer()
        {
            using (var server = new StandIn())
            {
                object dataOut;
                Assert.Equal(2, server.Connect().Generic(new object[] { "x", 4 }, out dataOut));
                Assert.Equal(new object[] { "x", 4 }, (object[])dataOut);
            }
        }

        [Fact]
        public void ProviderStoresReadsAndDeletesRows()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                int errors, recsOut;
                object owner = null, parameters = DBNull.Value;
                proxy.AS_ApplyUpdates("EMP", new object[] { "r0", "r1", "r2" }, 0, out errors, ref owner);
                // A Count of 2 takes the first two of the three stored rows, and recsOut reports
                // 2.
                Assert.Equal(new object[] { "r0", "r1" }, (object[])proxy.AS_GetRecords("EMP", 2, out recsOut, 0, null, ref parameters, ref owner));
                Assert.Equal(2, recsOut);
                // Row 2 is a zero-based index into the stored list, so it gives "r2".
                Assert.Equal("r2", proxy.AS_RowRequest("EMP", 2, 0, ref owner));
                Assert.Contains("EMP", (string)proxy.AS_GetProviderNames());
                proxy.AS_Execute("EMP", "DELETE", ref parameters, ref owner);
                // A Count of -1 means all rows. After DELETE cleared the list, the answer is an
                // empty array.
                Assert.Empty((object[])proxy.AS_GetRecords("EMP", -1, out recsOut, 0, null, ref parameters, ref owner));
                var resumed = TimeOutNextCall(server, proxy);
                Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => proxy.AS_ApplyUpdates("EMP", new object[] { "r3" }, 0, out errors, ref owner)).Message);
                resumed.Wait();
            }
        }

        [Fact]
        public void ArgumentsAreConvertedForTheContract()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                int errors, recsOut;
                object owner = null, dataOut;
                string error;
                Assert.Equal(DBNull.Value, proxy.AS_ApplyUpdates("P", new object[] { "r" }, 0, out errors, ref owner));
                object parameters = DBNull.Value;
                proxy.AS_GetRecords("P", -1, out recsOut, 0, null, ref parameters, ref owner);
                // AS_GetParams returns the Params stored by the last AS_GetRecords. This shows
                // that DBNull.Value was sent as { "" } and that 5 was sent as { 5 }.
                Assert.Equal(new object[] { "" }, (object[])proxy.AS_GetParams("P", ref owner));
                parameters = 5;
                proxy.AS_GetRecords("P", -1, out recsOut, 0, null, ref parameters, ref owner);
                Assert.Equal(new object[] { 5 }, (object[])proxy.AS_GetParams("P", ref owner));
                // After the call, the ref parameters argument is expected to hold "" even though 5
                // was passed in.
                Assert.Equal("", parameters);
                proxy.Generic(DBNull.Value, out dataOut);
                // DBNull.Value given to Generic and to AS_DataRequest is expected to go out as {
                // "" }.
                Assert.Equal(new object[] { "" }, (object[])dataOut);
                Assert.Equal(new object[] { "" }, (object[])proxy.AS_DataRequest("P", DBNull.Value));
                // A string where the contract wants object[] is handled in two ways. EjecutarSQL
                // is expected to wrap the InvalidCastException in a COMException, while Generic is
                // expected to let it through as it is.
                Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => proxy.EjecutarSQL("SELECT 1", out dataOut, out error)).Message);
                Assert.Throws<InvalidCastException>(() => proxy.Generic("x", out dataOut));
            }
        }

        [Fact]
        public void ServerFaultsBecomeComExceptionsWithTheServersText()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                int errors, recsOut;
                object owner = null, parameters = DBNull.Value;
                Assert.Contains("Unknown provider: NONE", Assert.Throws<COMException>(() => proxy.AS_GetRecords("NONE", -1, out recsOut, 0, null, ref parameters, ref owner)).Message);
                // Rows are stored under "P" first, so AS_Execute gets past the provider lookup and
                // fails on the command check.
                proxy.AS_ApplyUpdates("P", new object[] { "r" }, 0, out errors, ref owner);
                Assert.Contains("Unknown command: TRUNCATE", Assert.Throws<COMException>(() => proxy.AS_Execute("P", "TRUNCATE", ref parameters, ref owner)).Message);
            }
        }

        [Fact]
        public void AfterAServerRestartTheCallReconnectsAndReplaysTheLogin()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                server.End();
                server.Start(StandIn.Password);
                int errors, recsOut;
                object owner = null, parameters = DBNull.Value;
                server.Connect().AS_ApplyUpdates("P", new object[] { "r" }, 0, out errors, ref owner);
                Assert.Equal(new object[] { "r" }, (object[])proxy.AS_GetRecords("P", -1, out recsOut, 0, null, ref parameters, ref owner));
            }
        }

        [Fact]
        public void AReplayedLoginThatIsRejectedRaisesComException()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                server.End();
                // The new process expects a different password, so the login the proxy replays
                // with the old password is rejected.
                server.Start("changed");
                int recsOut;
                object owner = null, parameters = DBNull.Value;
                Assert.Contains("rejected", Assert.Throws<COMException>(() => proxy.AS_GetRecords("P", -1, out recsOut, 0, null, ref parameters, ref owner)).Message);
            }
        }

        [Fact]
        public void ProgramLoginOnADroppedConnectionReturnsZeroWithTheFailure()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                // The server is killed and not restarted. ProgramLogin is then expected to return
                // 0, with a non-empty error and the int 0 in dataOut.
                server.End();
                object dataOut;
                string error;
                Assert.Equal(0, proxy.ProgramLogin(new object[] { StandIn.User, StandIn.Password }, out dataOut, out error));
                Assert.NotEmpty(error);
                Assert.Equal(0, dataOut);
            }
        }

        [Fact]
        public void CallAfterDisposeRaisesComException()
        {
            using (var server = new StandIn())
            {
                var proxy = server.Connect();
                // Every call after Dispose is expected to raise COMException.
                proxy.Dispose();
                Assert.Throws<COMException>(() => proxy.BuscarFechaServidor());
            }
        }
    }
}
