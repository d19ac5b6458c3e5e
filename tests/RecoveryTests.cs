using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using AppServer;
using Xunit;

// Mono's configuration reading is not thread-safe, so two hosts must not open at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceClient.Tests
{
    /// <summary>
    /// Recovery after the server's host is lost. Under Mono the loss shows as a TimeoutException,
    /// so the first call after it must be one that retries on a timeout, since the old channel
    /// stays open and later calls on it throw a raw IOException.
    /// </summary>
    public class RecoveryTests : IDisposable
    {
        const string Port = "8802";
        const string Idle = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        ServiceHost host = AppServerService.Open(Port);
        readonly AppServerFacade facade = new AppServerFacade();

        public void Dispose()
        {
            facade.Dispose();
            host.Close();
        }

        void RestartServer()
        {
            host.Close();
            host = AppServerService.Open(Port);
        }

        [Fact]
        public void RetryingCallsLogInAgainAndTheOthersReportTheIdleText()
        {
            object data;
            string error;
            facade.Set_Appserver("localhost", Port);
            facade.ProgramLogin(new object[] { "recupera", "clave" }, out data, out error);

            RestartServer();
            int count;
            object parameters = 7L, owner = null;
            data = facade.AS_GetRecords("", -1, out count, 0, "SELECT @p1", ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { 7L } }, (object[])data);
            facade.ActualizarSalidas("REC");
            facade.EjecutarSQL(new object[] { "SELECT usuario FROM salidas WHERE programa = @p1", "REC" }, out data, out error);
            Assert.Equal(new object[] { new object[] { "recupera" } }, (object[])data);

            RestartServer();
            COMException failure = Assert.Throws<COMException>(() => facade.BuscarFechaServidor());
            Assert.EndsWith("  " + Idle, failure.Message);
        }

        /// <summary>
        /// Writes that time out while another client's long statement holds the server are run
        /// once, when the server gets to them, and are not sent again.
        /// </summary>
        [Fact]
        public async Task TimedOutWritesAreNotSentAgain()
        {
            object data, owner = null;
            string error;
            int errors;
            AppServerFacade other = new AppServerFacade();
            other.Set_Appserver("localhost", Port);
            other.EjecutarSQL(new object[] { "CREATE TABLE escrituras (id INTEGER)" }, out data, out error);
            facade.Set_Appserver("localhost", Port);
            facade.ProgramLogin(new object[] { "escribe", "clave" }, out data, out error);
            IContextChannel channel = (IContextChannel)typeof(AppServerFacade).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(facade);
            channel.OperationTimeout = TimeSpan.FromMilliseconds(200);

            Task busy = Task.Run(() => other.EjecutarSQL(new object[] { "WITH RECURSIVE c(x) AS (SELECT 1 UNION ALL SELECT x + 1 FROM c WHERE x < 10000000) SELECT count(*) FROM c" }, out data, out error));
            Thread.Sleep(200);
            COMException failure = Assert.Throws<COMException>(() => facade.EjecutarSQL(new object[] { "INSERT INTO escrituras VALUES (@p1)", 1L }, out data, out error));
            Assert.EndsWith("  " + Idle, failure.Message);
            failure = Assert.Throws<COMException>(() => facade.AS_ApplyUpdates("escrituras", new object[] { new object[] { 2L } }, 0, out errors, ref owner));
            Assert.EndsWith(Idle, failure.Message);
            await busy;
            Thread.Sleep(1000);

            other.EjecutarSQL(new object[] { "SELECT id FROM escrituras ORDER BY id" }, out data, out error);
            Assert.Equal(new object[] { new object[] { 1L }, new object[] { 2L } }, (object[])data);
            other.Dispose();
        }
    }
}
