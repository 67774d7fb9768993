using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KBiMovsoBD;
using Xunit;

namespace KBiMovsoBD.Tests
{
    /// <summary>
    /// Drives KBiMovso as the COM client does, against the stand-in service hosted in this process.
    /// </summary>
    public class KBiMovsoTests : IDisposable
    {
        readonly string baseAddress;
        readonly StringWriter log = new StringWriter();
        readonly KBiMovso server = new KBiMovso();
        /// <summary>
        /// Not readonly because RestartHost replaces it with a new host on the same address.
        /// </summary>
        ServiceHost host;

        public KBiMovsoTests()
        {
            // Port 0 lets the operating system choose a free port. The listener is stopped before
            // the service host opens, so the host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            baseAddress = "net.tcp://localhost:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/";
            listener.Stop();
            Console.SetOut(log);
            host = KBiMovsoService.Open(baseAddress);
            server.Set_Appserver(baseAddress, "KBiMovsoWCF");
        }

        public void Dispose()
        {
            // The client is closed before the host it talks to.
            server.Dispose();
            host.Close();
        }

        int Login(string user, out object dataOut, out string error)
        {
            return server.ProgramLogin(new object[] { user, "secret" }, out dataOut, out error);
        }

        void Login()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
        }

        /// <summary>
        /// The new host starts with no sessions, so nothing is logged in. The client's channel
        /// still points at the closed host.
        /// </summary>
        void RestartHost()
        {
            host.Close();
            host = KBiMovsoService.Open(baseAddress);
        }

        [Fact]
        public void ProgramLogin_returns_the_servers_result_and_data()
        {
            object dataOut;
            string error;
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);
        }

        [Fact]
        public void Login_refused_and_calls_before_login_carry_the_servers_reason()
        {
            object dataOut;
            string error;
            Assert.Equal(1, Login("", out dataOut, out error));
            Assert.Contains("ProgramLogin refused", error);
            COMException ex = Assert.Throws<COMException>(() => server.AS_GetProviderNames());
            Assert.Contains("has not logged in", ex.Message);
        }

        [Fact]
        public void AS_GetRecords_sends_the_arguments_and_clears_Params()
        {
            Login();
            int recsOut;
            object parameters = new object[] { "a", "b" };
            object ownerData = "o";
            Assert.Equal("ana AS_GetRecords prov 5 1 select ['a', 'b'] o", server.AS_GetRecords("prov", 5, out recsOut, 1, "select", ref parameters, ref ownerData));
            Assert.Equal(2, recsOut);
            Assert.Equal("", parameters);
        }

        [Fact]
        public void AS_GetRecords_sends_null_CommandText_as_empty_and_DBNull_or_scalar_Params_as_one_item()
        {
            Login();
            int recsOut;
            object ownerData = "o";
            object parameters = DBNull.Value;
            // The null CommandText becomes empty, which leaves two spaces after "1". DBNull Params
            // arrive as one empty item, so they show as [''] and recsOut is 1.
            Assert.Equal("ana AS_GetRecords prov 5 1  [''] o", server.AS_GetRecords("prov", 5, out recsOut, 1, null, ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
            parameters = 7;
            // A scalar Params value is wrapped as a single-item array.
            Assert.Equal("ana AS_GetRecords prov 5 1 select ['7'] o", server.AS_GetRecords("prov", 5, out recsOut, 1, "select", ref parameters, ref ownerData));
            Assert.Equal(1, recsOut);
        }

        [Fact]
        public void AS_ApplyUpdates_returns_the_answer_and_DBNull_for_null()
        {
            Login();
            int errorCount;
            object ownerData = "o";
            Assert.Equal("ana AS_ApplyUpdates prov delta 3 o", server.AS_ApplyUpdates("prov", "delta", 3, out errorCount, ref ownerData));
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("prov", null, 3, out errorCount, ref ownerData));
        }

        [Fact]
        public void AS_DataRequest_sends_the_array_and_DBNull_as_one_empty_item()
        {
            Login();
            Assert.Equal("ana AS_DataRequest prov ['x', '1']", server.AS_DataRequest("prov", new object[] { "x", 1 }));
            Assert.Equal("ana AS_DataRequest prov ['']", server.AS_DataRequest("prov", DBNull.Value));
        }

        [Fact]
        public void AS_GetProviderNames_returns_the_answer()
        {
            Login();
            Assert.Equal("ana AS_GetProviderNames", server.AS_GetProviderNames());
        }

        [Fact]
        public void AS_GetParams_passes_OwnerData_both_ways()
        {
            Login();
            object ownerData = "o";
            Assert.Equal("ana AS_GetParams prov o", server.AS_GetParams("prov", ref ownerData));
            Assert.Equal("ana AS_GetParams prov o", ownerData);
        }

        [Fact]
        public void AS_RowRequest_returns_the_answer()
        {
            Login();
            object ownerData = "o";
            Assert.Equal("ana AS_RowRequest prov row 2 o", server.AS_RowRequest("prov", "row", 2, ref ownerData));
        }

        [Fact]
        public void AS_Execute_passes_Params_and_OwnerData_both_ways()
        {
            Login();
            object parameters = "p";
            object ownerData = "o";
            server.AS_Execute("prov", "cmd", ref parameters, ref ownerData);
            Assert.Equal("ana AS_Execute prov cmd p o", parameters);
            Assert.Equal("ana AS_Execute prov cmd p o", ownerData);
        }

        [Fact]
        public void Generic_returns_result_and_data_and_sends_DBNull_as_one_empty_item()
        {
            Login();
            object dataOut;
            Assert.Equal(2, server.Generic(new object[] { "a", "b" }, out dataOut));
            Assert.Equal(new object[] { "ana a", "ana b" }, (object[])dataOut);
            // DBNull becomes a one-item array with an empty item. The result is therefore 1, and
            // the data is the user followed by a space and nothing else.
            Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "ana " }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_returns_the_servers_clock()
        {
            DateTime before = DateTime.Now;
            DateTime date = server.BuscarFechaServidor();
            Assert.InRange(date, before, DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidas_and_AsignaEmpresa_reach_the_server()
        {
            Login();
            server.ActualizarSalidas("PRG1");
            server.AsignaEmpresa(new object[] { "E1" });
            Assert.Contains("ActualizarSalidas PRG1", log.ToString());
            Assert.Contains("AsignaEmpresa ['E1']", log.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_returns_a_path_a_program()
        {
            Login();
            object dataOut;
            server.BuscarPathProgramaArreglo(new object[] { "p1", "p2" }, "", "A", "ana", out dataOut);
            Assert.Equal(new object[] { "/ana/p1", "/ana/p2" }, (object[])dataOut);
        }

        [Fact]
        public void GenerarRMT_returns_the_servers_result()
        {
            Login();
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_returns_result_data_and_error_text()
        {
            Login();
            object dataOut;
            string error;
            Assert.Equal(1, server.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana ran select 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void After_a_restart_AS_GetRecords_logs_in_again_and_retries()
        {
            Login();
            RestartHost();
            int recsOut;
            object parameters = new object[] { "a" };
            object ownerData = "o";
            // The answer starts with "ana", which shows the client logged in again on the new host
            // before retrying the call.
            Assert.Equal("ana AS_GetRecords prov 5 1 select ['a'] o", server.AS_GetRecords("prov", 5, out recsOut, 1, "select", ref parameters, ref ownerData));
        }

        // Under Mono the first call on the old channel after a restart times out at once.
        [Fact]
        public void After_a_timeout_AS_DataRequest_AS_ApplyUpdates_and_EjecutarSQL_raise_session_expired_and_are_not_sent_again()
        {
            // Each round first points the client at the host again and logs in before the restart.
            // That way every call starts from a live session, not from the one the previous round
            // left broken.
            Action<Action> afterRestart = call =>
            {
                server.Set_Appserver(baseAddress, "KBiMovsoWCF");
                Login();
                RestartHost();
                COMException ex = Assert.Throws<COMException>(() => call());
                Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            };
            int errorCount;
            object ownerData = "o";
            afterRestart(() => server.AS_DataRequest("prov", DBNull.Value));
            afterRestart(() => server.AS_ApplyUpdates("prov", "delta", 3, out errorCount, ref ownerData));
            object dataOut;
            string error;
            afterRestart(() => server.EjecutarSQL(new object[] { "update t" }, out dataOut, out error));
            // The logged login lines never contain these names, so their absence shows the failed
            // calls were not re-sent to the new host.
            Assert.DoesNotContain("AS_ApplyUpdates", log.ToString());
            Assert.DoesNotContain("EjecutarSQL", log.ToString());
        }

        [Fact]
        public void After_a_restart_ProgramLogin_returns_0_and_the_transport_message()
        {
            Login();
            RestartHost();
            object dataOut;
            string error;
            // After the restart the login is expected to report 0, with dataOut as 0 and the
            // transport's message in error, rather than the refusal result 1.
            Assert.Equal(0, Login("ana", out dataOut, out error));
            Assert.Equal(0, dataOut);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void Dispose_closes_the_channel()
        {
            Login();
            server.Dispose();
            // Once disposed, a call is expected to fail with a COMException whose message names
            // ObjectDisposedException.
            COMException ex = Assert.Throws<COMException>(() => server.GenerarRMT(new object[] { 1 }));
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
