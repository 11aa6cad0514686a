using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text.RegularExpressions;
using AppServer;
using ComBridge;
using Xunit;

namespace ComBridge.Tests
{
    /// <summary>
    /// Each test drives the bridge through its real net.tcp channel to the stand-in server, opened
    /// in-process on a free loopback port.
    /// </summary>
    public class AppServerComBridgeTests : IDisposable
    {
        private const string Name = "AppServer";
        private readonly int port;
        private readonly StringWriter log = new StringWriter();
        private readonly AppServerComBridge bridge = new AppServerComBridge();
        private ServiceHost host;
        private object dataOut;
        private string error;

        public AppServerComBridgeTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped at once so that
            // the host can bind the same port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Console.SetOut is process-wide. The server writes from service threads, so the log
            // is wrapped in a synchronized writer.
            Console.SetOut(TextWriter.Synchronized(log));
            host = Program.Open(port, Name);
            bridge.Set_Appserver("localhost:" + port, Name);
        }

        public void Dispose()
        {
            // The bridge is disposed before the host goes. Abort drops open sessions instead of
            // waiting for them to close.
            bridge.Dispose();
            host.Abort();
        }

        private int Login(string user)
        {
            // The out values land in the fields dataOut and error, which the tests then assert on.
            return bridge.ProgramLogin(new object[] { user }, out dataOut, out error);
        }

        // Drops every session, as a restarted server does.
        private void Restart()
        {
            host.Abort();
            host = Program.Open(port, Name);
        }

        [Fact]
        public void ProgramLogin_AcceptsAUserAndRefusesABlankOne()
        {
            // A whitespace user is refused with result 1. A real user gets 0 and the input echoed
            // back.
            Assert.Equal(1, Login(" "));
            Assert.Equal("Debe indicar un usuario", error);
            Assert.Equal(0, Login("ana"));
            Assert.Equal(new object[] { "ana" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProgramLogin_WhenTheServerDropsTheConnection_ReturnsZeroAndTheError_AndSet_AppserverAgainClosesTheOldOne()
        {
            // A raw listener stands in for the server, so the test can see the bridge's
            // connections. Each Set_Appserver is expected to connect at once, which lets
            // AcceptSocket and AcceptTcpClient each take one connection.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            AppServerComBridge other = new AppServerComBridge();
            other.Set_Appserver("localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port, Name);
            Socket replaced = listener.AcceptSocket();
            other.Set_Appserver("localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port, Name);
            // The second connection is closed as soon as it is accepted, so the bridge is left on
            // a dropped connection.
            listener.AcceptTcpClient().Close();
            listener.Stop();
            // Receive returns 0 only when the bridge closes the first connection. If that does not
            // happen within 5 s, Receive throws and the test fails.
            replaced.ReceiveTimeout = 5000;
            while (replaced.Receive(new byte[256]) > 0)
            {
            }

            // On a dropped connection, ProgramLogin is expected to return 0 and report the problem
            // only in error.
            Assert.Equal(0, other.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Generic_ReturnsTheServersAnswer_AndSendsDBNullAsOneEmptyString()
        {
            Login("ana");
            Assert.Equal(2, bridge.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, dataOut);
            // DBNull is sent as the array {""}, so the server returns its length, 1, and echoes it
            // back.
            Assert.Equal(1, bridge.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_ReturnsTheServersDate()
        {
            Login("ana");
            // The server returns DateTime.Now, so a one-minute window on each side is enough to
            // cover the round trip.
            Assert.InRange(bridge.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_AndAsignaEmpresa_ReachTheServer()
        {
            Login("ana");
            bridge.ActualizarSalidas("NOM001");
            bridge.AsignaEmpresa(new object[] { "EMP01" });
            // The server prints the operation name, then each argument, separated by spaces.
            // Arrays are shown as [a,b].
            Assert.Contains("ActualizarSalidas NOM001", log.ToString());
            Assert.Contains("AsignaEmpresa [EMP01]", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_ReturnsTheData_AndRefusesANonArray()
        {
            Login("ana");
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "ruta" }, "p", "t", "u", out dataOut);
            Assert.Equal(new object[] { "NOM001", "ruta" }, dataOut);
            Assert.Throws<COMException>(() => bridge.BuscarPathProgramaArreglo("NOM001", "p", "t", "u", out dataOut));
        }

        [Fact]
        public void GenerarRMT_ReturnsTheServersResult()
        {
            Login("ana");
            // The server answers with the array's length.
            Assert.Equal(3, bridge.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_ReturnsTheResultAndData()
        {
            Login("ana");
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 1" }, dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void ProviderReads_NormaliseTheArgumentsAndReturnTheServersAnswers()
        {
            Login("ana");
            object parameters = DBNull.Value;
            object owner = "dueno";
            int recsOut;
            // A DBNull Params is sent as {""} and a null CommandText as "". The server prints an
            // empty string rather than null, and the joined answer is just "|". recsOut is 1, the
            // length of Params. The ref Params comes back as "".
            Assert.Equal("|", bridge.AS_GetRecords("prov1", -1, out recsOut, 0, null, ref parameters, ref owner));
            Assert.Equal(1, recsOut);
            Assert.Equal("", parameters);
            Assert.Equal("dueno", bridge.AS_GetParams("prov2", ref owner));
            Assert.Equal("fila", bridge.AS_RowRequest("prov1", "fila", 0, ref owner));
            Assert.Equal("a|b", bridge.AS_DataRequest("prov1", new object[] { "a", "b" }));
            Assert.Equal("", bridge.AS_DataRequest("prov1", DBNull.Value));
            // The server lists providers in the order this session first used them: prov1 from
            // AS_GetRecords, then prov2 from AS_GetParams.
            Assert.Equal("prov1|prov2", bridge.AS_GetProviderNames());
            Assert.Contains("AS_GetRecords prov1 -1 0  [] dueno", log.ToString());
            Assert.Contains("AS_DataRequest prov1 []", log.ToString());
        }

        [Fact]
        public void AS_ApplyUpdates_ReturnsDBNullForNoErrors()
        {
            Login("ana");
            object owner = "dueno";
            int errorCount;
            // The server returns null, and the bridge hands it back as DBNull.Value.
            Assert.Equal(DBNull.Value, bridge.AS_ApplyUpdates("prov1", new byte[] { 1, 2 }, -1, out errorCount, ref owner));
            Assert.Equal(0, errorCount);
        }

        [Fact]
        public void AS_Execute_ReturnsTheParamsFromTheServer()
        {
            Login("ana");
            object parameters = "";
            object owner = "dueno";
            bridge.AS_Execute("prov1", "update t", ref parameters, ref owner);
            // The server writes CommandText into Params, and the bridge passes it back through the
            // ref argument.
            Assert.Equal("update t", parameters);
        }

        [Fact]
        public void ServerFault_ComesBackAsCOMExceptionWithTheServersText()
        {
            // Without a login the server raises a fault. The bridge turns it into a COMException
            // carrying the same text.
            COMException e = Assert.Throws<COMException>(() => bridge.Generic(new object[] { "x" }, out dataOut));
            Assert.Equal("Debe iniciar sesion antes de Generic", e.Message);
        }

        [Fact]
        public void Dispose_ClosesTheChannel_AndSkipsAMissingOne()
        {
            // This bridge never had Set_Appserver called, so it has no channel, and Dispose must
            // not throw.
            new AppServerComBridge().Dispose();
            Login("ana");
            bridge.Dispose();
            COMException e = Assert.Throws<COMException>(() => bridge.Generic(new object[] { "x" }, out dataOut));
            Assert.Contains("ObjectDisposedException", e.Message);
        }

        [Fact]
        public void LostSession_EjecutarSQLAndAS_GetRecordsLogInAgainAndRerun()
        {
            Login("ana");
            Restart();
            // The restart dropped the session, so the bridge logs in again with the remembered
            // user and reruns the query.
            Assert.Equal(1, bridge.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
            Assert.Equal(new object[] { "select 2" }, dataOut);
            Restart();
            object parameters = new object[] { "a" };
            object owner = "dueno";
            int recsOut;
            Assert.Equal("select|a", bridge.AS_GetRecords("prov1", -1, out recsOut, 0, "select", ref parameters, ref owner));
            Assert.Equal("", parameters);
            // ProgramLogin [ana] appears three times: the first login, then one replay after each
            // restart.
            Assert.Equal(3, Regex.Matches(log.ToString(), @"ProgramLogin \[ana\]").Count);
        }

        [Fact]
        public void LostSession_WhenTheReplayedLoginIsRefused_EjecutarSQLThrowsTheServersText()
        {
            Login("ana");
            // The refused login with "" is the one the bridge remembers, so the replay after the
            // restart is refused too.
            Login("");
            Restart();
            COMException e = Assert.Throws<COMException>(() => bridge.EjecutarSQL(new object[] { "select 2" }, out dataOut, out error));
            Assert.Equal("Debe indicar un usuario", e.Message);
        }

        [Fact]
        public void LostSession_GenericAndAS_ExecuteDoNotReconnect()
        {
            Login("ana");
            Restart();
            // Generic and AS_Execute do not log in again. They fail with the broken channel's
            // error.
            COMException e = Assert.Throws<COMException>(() => bridge.Generic(new object[] { "x" }, out dataOut));
            Assert.Contains("El tiempo de inactividad ha sido superado", e.Message);
            object parameters = "";
            object owner = "dueno";
            Assert.Throws<COMException>(() => bridge.AS_Execute("prov1", "update t", ref parameters, ref owner));
        }
    }
}
