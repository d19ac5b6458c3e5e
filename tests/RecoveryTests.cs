using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace ServiceClient.Tests
{
    /// <summary>
    /// Recovery after the server's host is lost. Under Mono the first call after the loss must be
    /// one that retries, since the old channel stays open and later calls on it throw a raw
    /// IOException.
    /// </summary>
    public class RecoveryTests : IDisposable
    {
        const string Port = "8802";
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
            Assert.Equal(0, facade.EjecutarSQL(new object[] { "SELECT @p1", 7L }, out data, out error));
            Assert.Equal(new object[] { new object[] { 7L } }, (object[])data);
            facade.ActualizarSalidas("REC");
            facade.EjecutarSQL(new object[] { "SELECT usuario FROM salidas WHERE programa = @p1", "REC" }, out data, out error);
            Assert.Equal(new object[] { new object[] { "recupera" } }, (object[])data);

            RestartServer();
            COMException failure = Assert.Throws<COMException>(() => facade.BuscarFechaServidor());
            Assert.EndsWith("  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", failure.Message);
        }
    }
}
