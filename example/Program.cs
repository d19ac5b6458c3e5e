/*
 * Drives one AppServerFacade through two of its interfaces, IAppServerFacade and Midas.IAppServer,
 * from the command line. It points the facade at the given host and port and logs in with the user
 * and password, then creates and fills a table, lists the provider names, reads the table back and
 * prints the server date before disposing the facade.
 */
using System;
using System.Collections.Generic;
using ServiceClient;

namespace Example
{
    /// <summary>
    /// Plays the COM caller: arguments host, port, user, password.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            AppServerFacade facade = new AppServerFacade();
            IAppServerFacade server = facade;
            Midas.IAppServer midas = facade;
            server.Set_Appserver(args[0], args[1]);

            object data;
            string error;
            int code = server.ProgramLogin(new object[] { args[2], args[3] }, out data, out error);
            Console.WriteLine("ProgramLogin: " + code + " " + Show(data) + " " + error);
            // A login code of 1 ends the run before any other call is made.
            if (code == 1) return;

            server.EjecutarSQL(new object[] { "CREATE TABLE ejemplo (id INTEGER, nombre TEXT)" }, out data, out error);
            code = server.EjecutarSQL(new object[] { "INSERT INTO ejemplo VALUES (@p1, @p2), (@p3, @p4)", 1, "uno", 2, "dos" }, out data, out error);
            Console.WriteLine("EjecutarSQL: " + code + " " + error);
            Console.WriteLine("AS_GetProviderNames: " + Show(midas.AS_GetProviderNames()));

            int count;
            object parameters = DBNull.Value, owner = null;
            object rows = midas.AS_GetRecords("ejemplo", -1, out count, 0, "", ref parameters, ref owner);
            Console.WriteLine("AS_GetRecords: " + count + " " + Show(rows));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
            facade.Dispose();
        }

        /// <summary>
        /// Prints nested object arrays recursively, so rows {1, "uno"} and {2, "dos"} show as [[1,
        /// uno], [2, dos]]; any other value goes through Convert.ToString, which gives an empty
        /// string for null.
        /// </summary>
        static string Show(object value)
        {
            object[] items = value as object[];
            if (items == null) return Convert.ToString(value);
            List<string> shown = new List<string>();
            foreach (object item in items) shown.Add(Show(item));
            return "[" + string.Join(", ", shown) + "]";
        }
    }
}
