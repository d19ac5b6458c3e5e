// Stand-in for the remote application server, which can't be had here: a plain console host of
// the project's own IAppServerService contract, one session per client, with its tables in one
// in-memory SQLite database that all sessions share. It is not a rebuild of the real server.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using Mono.Data.Sqlite;
using ServiceClient.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        static readonly SqliteConnection db = OpenDatabase();
        string user = "", company = "";

        static void Main(string[] args)
        {
            Open(args[0]);
            Console.WriteLine("AppServer stand-in listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Opens a host of this service at net.tcp://localhost:{port}/IAppServerService.</summary>
        public static ServiceHost Open(string port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IAppServerService),
                new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IAppServerService");
            KnownTypesSerializerBehavior.Apply(endpoint.Contract);
            host.Open();
            return host;
        }

        static SqliteConnection OpenDatabase()
        {
            SqliteConnection connection = new SqliteConnection("Data Source=:memory:");
            connection.Open();
            new SqliteCommand("CREATE TABLE salidas (usuario TEXT, programa TEXT)", connection).ExecuteNonQuery();
            return connection;
        }

        /// <summary>Runs sql with values as @p1, @p2, ... and answers at most max rows (all when max &lt; 0).</summary>
        static object[] Query(string sql, object values, int max = -1)
        {
            lock (db)
            {
                SqliteCommand command = new SqliteCommand(sql, db);
                object[] items = values as object[] ?? new object[] { values };
                for (int i = 0; i < items.Length; i++) command.Parameters.AddWithValue("@p" + (i + 1), items[i]);
                List<object> rows = new List<object>();
                using (SqliteDataReader reader = command.ExecuteReader())
                    while ((max < 0 || rows.Count < max) && reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        rows.Add(row);
                    }
                return rows.ToArray();
            }
        }

        static string Table(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        static object[] Columns(string table)
        {
            lock (db)
                using (SqliteDataReader reader = new SqliteCommand("SELECT * FROM " + Table(table), db).ExecuteReader())
                {
                    object[] names = new object[reader.FieldCount];
                    for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
                    return names;
                }
        }

        static string Item(object[] data, int index)
        {
            return data != null && data.Length > index ? Convert.ToString(data[index]) : "";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            if (Item(pDataIN, 0) == "" || Item(pDataIN, 1) == "")
            {
                pStError = "Usuario o clave vacios";
                return 1;
            }
            user = Item(pDataIN, 0);
            pDataOUT = new object[] { user };
            return 0;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            try
            {
                pDataOUT = Query(Item(pDataIN, 0), new List<object>(pDataIN).GetRange(1, pDataIN.Length - 1).ToArray());
                return 0;
            }
            catch (SqliteException ex)
            {
                pStError = ex.Message;
                return 1;
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object[] rows = CommandText == "" ? Query("SELECT * FROM " + Table(ProviderName), new object[0], Count) : Query(CommandText, Params, Count);
            RecsOut = rows.Length;
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            ErrorCount = 0;
            foreach (object[] row in (object[])Delta)
            {
                string[] marks = new string[row.Length];
                for (int i = 0; i < row.Length; i++) marks[i] = "@p" + (i + 1);
                try { Query("INSERT INTO " + Table(ProviderName) + " VALUES (" + string.Join(", ", marks) + ")", row); }
                catch (SqliteException) { ErrorCount++; }
            }
            return null;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Query(CommandText, Params);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Columns(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            object[] rows = Query("SELECT * FROM " + Table(ProviderName) + " WHERE " + Table((string)Columns(ProviderName)[0]) + " = @p1", Row, 1);
            return rows.Length > 0 ? rows[0] : null;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Data;
        }

        public object AS_GetProviderNames()
        {
            List<string> names = new List<string>();
            foreach (object[] row in Query("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name", new object[0]))
                names.Add((string)row[0]);
            return string.Join(",", names);
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = Item(pDataIN, 0);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++) pDataOUT[i] = company + "/" + pArrPrograma[i] + ".exe";
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Query("INSERT INTO salidas (usuario, programa) VALUES (@p1, @p2)", new object[] { user, pStCodProg });
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return pDataIN.Length;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }
    }
}
