/*
 * Drives AppServerFacade through both of its interfaces, IAppServerFacade and Midas.IAppServer,
 * against an AppServerService host opened in this process on a fixed port. xUnit builds a new
 * instance for each test, so every test gets its own host and facade from the field initializers.
 * The constructor points the facade at that host, and Dispose shuts the facade before closing the
 * host. The tests check return codes, data coming back as nested object arrays, and failures
 * reaching the caller as COMException, whose text names the inner exception or the server's
 * message.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace ServiceClient.Tests
{
    /// <summary>
    /// The facade's calls, each made as its COM caller makes it, against the stand-in server
    /// hosted in this process.
    /// </summary>
    public class FacadeTests : IDisposable
    {
        /// <summary>
        /// One port for every test; the tests in one class run one after another by default, so
        /// each host reopens it after the previous host closed.
        /// </summary>
        const string Port = "8801";
        readonly ServiceHost host = AppServerService.Open(Port);
        readonly AppServerFacade facade = new AppServerFacade();
        /// <summary>
        /// server and midas both refer to the same facade, each typed as one of its interfaces, so
        /// calls resolve the way that interface's caller sees them.
        /// </summary>
        readonly IAppServerFacade server;
        readonly Midas.IAppServer midas;

        public FacadeTests()
        {
            server = facade;
            midas = facade;
            // Must come before any other call; CallBeforeSetAppserverEndsAsComException shows what
            // a call without it does.
            server.Set_Appserver("localhost", Port);
        }

        public void Dispose()
        {
            facade.Dispose();
            host.Close();
        }

        object[] Sql(params object[] input)
        {
            object rows;
            string error;
            Assert.Equal(0, server.EjecutarSQL(input, out rows, out error));
            return (object[])rows;
        }

        [Fact]
        public void LoginAnswersTheServersCodeAndData()
        {
            object data;
            string error;
            Assert.Equal(0, server.ProgramLogin(new object[] { "ana", "secreto" }, out data, out error));
            Assert.Equal(new object[] { "ana" }, (object[])data);

            // An empty password returns code 1 with error text instead of throwing.
            Assert.Equal(1, server.ProgramLogin(new object[] { "ana", "" }, out data, out error));
            Assert.Equal("Usuario o clave vacios", error);
        }

        [Fact]
        public void EjecutarSqlRunsStatementsWithTheirValues()
        {
            Sql("CREATE TABLE sql_tabla (id INTEGER, nombre TEXT)");
            Sql("INSERT INTO sql_tabla VALUES (@p1, @p2), (@p3, @p4)", 1, "uno", 2, "dos");
            object[] rows = Sql("SELECT nombre FROM sql_tabla WHERE id = @p1", 2);
            Assert.Equal(new object[] { new object[] { "dos" } }, rows);
        }

        [Fact]
        public void MidasProviderCallsReachTheProvidersTable()
        {
            object none = null, owner = null;
            midas.AS_Execute("midas_tabla", "CREATE TABLE midas_tabla (id INTEGER, nombre TEXT)", ref none, ref owner);
            int errors;
            // Three delta rows, the third holding only an id; one error is counted, yet ids 1 and
            // 2 can be read back later.
            object delta = new object[] { new object[] { 1L, "uno" }, new object[] { 2L, "dos" }, new object[] { 3L } };
            Assert.Equal(DBNull.Value, midas.AS_ApplyUpdates("midas_tabla", delta, 0, out errors, ref owner));
            Assert.Equal(1, errors);

            int count;
            object parameters = DBNull.Value;
            // A count of 1 limits the result to the first row. Null command text reads the
            // provider's table, and parameters come back as "".
            object rows = midas.AS_GetRecords("midas_tabla", 1, out count, 0, null, ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { 1L, "uno" } }, (object[])rows);
            Assert.Equal(1, count);
            Assert.Equal("", parameters);
            // A single scalar binds to @p1, and a count of -1 asks for every row.
            parameters = 2L;
            rows = midas.AS_GetRecords("midas_tabla", -1, out count, 0, "SELECT nombre FROM midas_tabla WHERE id = @p1", ref parameters, ref owner);
            Assert.Equal(new object[] { new object[] { "dos" } }, (object[])rows);

            Assert.Equal(new object[] { "id", "nombre" }, (object[])midas.AS_GetParams("midas_tabla", ref owner));
            Assert.Equal(new object[] { 2L, "dos" }, (object[])midas.AS_RowRequest("midas_tabla", 2L, 0, ref owner));
            Assert.Equal(new object[] { "a", 1 }, (object[])midas.AS_DataRequest("midas_tabla", new object[] { "a", 1 }));
            Assert.Contains("midas_tabla", ((string)midas.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void ServerServicesAnswerFromTheirInput()
        {
            DateTime before = DateTime.Now;
            DateTime date = server.BuscarFechaServidor();
            Assert.InRange(date, before.AddSeconds(-1), DateTime.Now.AddSeconds(1));

            object data;
            string error;
            // Login and AsignaEmpresa set session state that later calls use: paths get the
            // company "E01" as a prefix, and the salidas row is stored under the user "servicios".
            server.ProgramLogin(new object[] { "servicios", "clave" }, out data, out error);
            server.AsignaEmpresa(new object[] { "E01" });
            server.BuscarPathProgramaArreglo(new object[] { "NOM", "CON" }, "", "", "", out data);
            Assert.Equal(new object[] { "E01/NOM.exe", "E01/CON.exe" }, (object[])data);

            server.ActualizarSalidas("NOM");
            Assert.Equal(new object[] { new object[] { "NOM" } }, Sql("SELECT programa FROM salidas WHERE usuario = @p1", "servicios"));
            // GenerarRMT answers the input's length; Generic answers the length and echoes the
            // items back.
            Assert.Equal(3, server.GenerarRMT(new object[] { 1, 2, 3 }));
            Assert.Equal(2, server.Generic(new object[] { "x", 5 }, out data));
            Assert.Equal(new object[] { "x", 5 }, (object[])data);
        }

        [Fact]
        public void DisposeClosesTheSessionsChannel()
        {
            // After Dispose, every call fails as a COMException whose message names
            // ObjectDisposedException.
            facade.Dispose();
            COMException error = Assert.Throws<COMException>(() => server.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", error.Message);
        }

        [Fact]
        public void ServerFaultReachesTheCallerAsComExceptionWithItsText()
        {
            int count;
            object parameters = DBNull.Value, owner = null;
            COMException error = Assert.Throws<COMException>(() => midas.AS_GetRecords("no_table", -1, out count, 0, "", ref parameters, ref owner));
            Assert.Contains("no such table: no_table", error.Message);
        }

        [Fact]
        public void DBNullInputIsSentAsOneEmptyItem()
        {
            object data;
            // DBNull becomes a one-item array holding "", so Generic counts 1.
            Assert.Equal(1, server.Generic(DBNull.Value, out data));
            Assert.Equal(new object[] { "" }, (object[])data);
            Assert.Equal(new object[] { "" }, (object[])midas.AS_DataRequest("x", DBNull.Value));
        }

        [Fact]
        public void CallBeforeSetAppserverEndsAsComException()
        {
            // A fresh facade that never got an address from Set_Appserver.
            COMException error = Assert.Throws<COMException>(() => new AppServerFacade().GenerarRMT(new object[0]));
            Assert.Contains("NullReferenceException", error.Message);
        }
    }
}
