// Stand-in for the application server that KNmNovat reaches over INovatWcfContract, used to run
// and test the library on this machine. It keeps its data in one in-memory SQLite database.
using KNmNovatBD.ServiceReference;
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml;

namespace NovatServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class NovatService : INovatWcfContract
    {
        static readonly SqliteConnection Db = OpenDatabase();
        string usuario;
        object empresa;

        static void Main(string[] args)
        {
            var host = Open(args.Length > 0 ? int.Parse(args[0]) : 8090);
            Console.WriteLine(host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Hosts the contract at net.tcp://localhost:port/KNmNovatWCF.</summary>
        public static ServiceHost Open(int port)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            var host = new ServiceHost(typeof(NovatService));
            host.AddServiceEndpoint(typeof(INovatWcfContract), binding, "net.tcp://localhost:" + port + "/KNmNovatWCF");
            host.Open();
            return host;
        }

        static SqliteConnection OpenDatabase()
        {
            var db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            Query(db, "CREATE TABLE PROGRAMAS (CODIGO, RUTA); CREATE TABLE SALIDAS (PROGRAMA, USUARIO, FECHA);" +
                " CREATE TABLE RMT (ID INTEGER PRIMARY KEY, USUARIO, EMPRESA, DATOS)");
            return db;
        }

        /// <summary>Runs sql with args bound by position and returns its rows.</summary>
        static DataTable Query(SqliteConnection db, string sql, IEnumerable<object> args = null)
        {
            lock (db)
                using (var cmd = new SqliteCommand(sql, db))
                {
                    foreach (var arg in args ?? new object[0])
                        cmd.Parameters.Add(new SqliteParameter { Value = arg ?? DBNull.Value });
                    var table = new DataTable("T");
                    new SqliteDataAdapter(cmd).Fill(table);
                    return table;
                }
        }

        void CheckLogin()
        {
            if (usuario == null)
                throw new FaultException("Sesion no iniciada");
        }

        DataTable Query(string sql, params object[] args)
        {
            CheckLogin();
            return Query(Db, sql, args);
        }

        static object Value(object value) => value is DBNull ? null : value;

        static string Packet(DataTable table, string name)
        {
            table.TableName = name;
            var text = new StringWriter();
            table.WriteXml(text);
            return text.ToString();
        }

        string[] Columns(string table) =>
            Query("SELECT * FROM " + table + " LIMIT 0").Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = new object[0];
                pStError = "Usuario o clave no validos";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            CheckLogin();
            empresa = pDataIN[0];
        }

        public DateTime BuscarFechaServidor()
        {
            CheckLogin();
            return DateTime.Now;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = new object[] { usuario, empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public int GenerarRMT(object[] pDataIN) =>
            Convert.ToInt32(Query("INSERT INTO RMT (USUARIO, EMPRESA, DATOS) VALUES (?, ?, ?); SELECT last_insert_rowid()",
                usuario, empresa, string.Join(",", pDataIN)).Rows[0][0]);

        public void ActualizarSalidas(string pStCodProg) =>
            Query("INSERT INTO SALIDAS VALUES (?, ?, ?)", pStCodProg, usuario, DateTime.Now);

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            CheckLogin();
            pDataOUT = pArrPrograma.Select(codigo =>
                Query("SELECT RUTA FROM PROGRAMAS WHERE CODIGO = ?", codigo).Rows.Cast<DataRow>().Select(r => Value(r[0])).FirstOrDefault()).ToArray();
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            try
            {
                pDataOUT = Query((string)pDataIN[0], pDataIN.Skip(1).ToArray()).Rows.Cast<DataRow>().SelectMany(r => r.ItemArray).Select(Value).ToArray();
                pStError = "";
                return 0;
            }
            catch (SqliteException e)
            {
                pDataOUT = new object[0];
                pStError = e.Message;
                return 1;
            }
        }

        public object AS_GetProviderNames() =>
            string.Join(",", Query("SELECT name FROM sqlite_master WHERE type = 'table'").Rows.Cast<DataRow>().Select(r => r[0]));

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var table = Query(string.IsNullOrEmpty(CommandText) ? "SELECT * FROM " + ProviderName : CommandText, Params ?? new object[0]);
            while (Count >= 0 && table.Rows.Count > Count)
                table.Rows.RemoveAt(Count);
            RecsOut = table.Rows.Count;
            return Packet(table, ProviderName);
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            CheckLogin();
            var delta = new DataSet();
            delta.ReadXml(new StringReader((string)Delta));
            var errors = new List<string>();
            foreach (var row in delta.Tables.Cast<DataTable>().SelectMany(t => t.Rows.Cast<DataRow>()))
            {
                var columns = row.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName);
                try
                {
                    Query("INSERT INTO " + ProviderName + " (" + string.Join(", ", columns) + ") VALUES (" +
                        string.Join(", ", columns.Select(c => "?")) + ")", row.ItemArray);
                }
                catch (SqliteException e)
                {
                    errors.Add(e.Message);
                    if (MaxErrors != -1 && errors.Count > MaxErrors)
                        break;
                }
            }
            ErrorCount = errors.Count;
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) =>
            Query(CommandText, Params == null || Params is DBNull ? new object[0] : new[] { Params });

        public object AS_GetParams(string ProviderName, ref object OwnerData) => string.Join(",", Columns(ProviderName));

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) =>
            Packet(Query("SELECT * FROM " + ProviderName + " WHERE " + Columns(ProviderName)[0] + " = ?", Row), ProviderName);

        public object AS_DataRequest(string ProviderName, object[] Data) =>
            Value(Query((string)Data[0], Data.Skip(1).ToArray()).Rows[0][0]);
    }
}
