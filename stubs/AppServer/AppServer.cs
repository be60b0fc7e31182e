// Stand-in for the application server behind IBridgeService, which can't be had here. It hosts the
// contract over net.tcp, one service instance per session, with its data in one SQLite in-memory
// database that lives as long as the process.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KactusBridge.ServiceReference;
using Mono.Data.Sqlite;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class BridgeService : IBridgeService
    {
        static readonly SqliteConnection Db = Open();
        object[] login;
        object company;

        static SqliteConnection Open()
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            return db;
        }

        /// <summary>Hosts the service at net.tcp://localhost:{port}/ until the host is closed.</summary>
        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(BridgeService));
            host.AddServiceEndpoint(typeof(IBridgeService), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            Start(args.Length > 0 ? int.Parse(args[0]) : 8090);
            Console.WriteLine("AppServer listening");
            Thread.Sleep(Timeout.Infinite);
        }

        void CheckLogin()
        {
            if (login == null)
                throw new FaultException("No login in this session");
        }

        void Log(string operation, params object[] args)
        {
            Console.WriteLine(operation + " user=" + login[0] + " company=" + company + " args=" + string.Join(",", args));
        }

        // Runs sql with values as @p1, @p2...; returns the column names, then up to count rows, each a
        // tab-joined line, or null with the rows affected when the statement gives no columns.
        static List<string> Run(string sql, object[] values, out int affected, int count = -1)
        {
            lock (Db)
            {
                using (SqliteCommand cmd = new SqliteCommand(sql, Db))
                {
                    for (int i = 0; values != null && i < values.Length; i++)
                        cmd.Parameters.AddWithValue("@p" + (i + 1), values[i]);
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        affected = reader.RecordsAffected;
                        if (reader.FieldCount == 0)
                            return null;
                        List<string> lines = new List<string>();
                        string[] cells = new string[reader.FieldCount];
                        for (int i = 0; i < cells.Length; i++)
                            cells[i] = reader.GetName(i);
                        lines.Add(string.Join("\t", cells));
                        while ((count < 0 || lines.Count <= count) && reader.Read())
                        {
                            for (int i = 0; i < cells.Length; i++)
                                cells[i] = Convert.ToString(reader.GetValue(i));
                            lines.Add(string.Join("\t", cells));
                        }
                        return lines;
                    }
                }
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            string[] rows = ((string)Delta).Split('\n');
            string[] columns = rows[0].Split('\t');
            string[] names = new string[columns.Length];
            for (int i = 0; i < names.Length; i++)
                names[i] = "@p" + (i + 1);
            string sql = "INSERT INTO " + ProviderName + " (" + string.Join(",", columns) + ") VALUES (" + string.Join(",", names) + ")";
            List<string> errors = new List<string>();
            for (int r = 1; r < rows.Length; r++)
            {
                try { Run(sql, rows[r].Split('\t'), out _); }
                catch (SqliteException e) { errors.Add(e.Message); }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            CheckLogin();
            List<string> lines = Run(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params, out _, Count);
            RecsOut = lines.Count - 1;
            return string.Join("\n", lines);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            CheckLogin();
            return string.Join("\t", Data);
        }

        public object AS_GetProviderNames()
        {
            CheckLogin();
            List<string> lines = Run("SELECT name FROM sqlite_master WHERE type = 'table'", null, out _);
            lines.RemoveAt(0);
            return string.Join(",", lines);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            CheckLogin();
            return Run("SELECT * FROM " + ProviderName + " LIMIT 0", null, out _)[0];
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            CheckLogin();
            return string.Join("\n", Run("SELECT * FROM " + ProviderName + " WHERE rowid = @p1", new object[] { Row }, out _));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            CheckLogin();
            Run(CommandText, Params == null ? null : new object[] { Params }, out _);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length < 6 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Login needs six fields and a user code";
                return 1;
            }
            login = pDataIN;
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            CheckLogin();
            Log("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
                pDataOUT[i] = login[3] + "/" + pArrPrograma[i] + "?" + pStParams;
        }

        public int GenerarRMT(object[] pDataIN)
        {
            CheckLogin();
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            company = pDataIN[0];
            Log("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            CheckLogin();
            object[] values = new object[pDataIN.Length - 1];
            Array.Copy(pDataIN, 1, values, 0, values.Length);
            pStError = "";
            try
            {
                int affected;
                List<string> lines = Run((string)pDataIN[0], values, out affected);
                if (lines == null)
                    pDataOUT = new object[] { affected };
                else
                {
                    lines.RemoveAt(0);
                    pDataOUT = new List<object>(lines).ToArray();
                }
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }
    }
}
