// Stand-in for the application server's service: the contract of src/ServiceReference over one
// in-memory SQLite database that lives as long as the process.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using KNmPamdeBD.ServiceReference;
    using Mono.Data.Sqlite;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class AppServerService : IAppServerService
    {
        public static readonly Dictionary<string, string> Usuarios = new Dictionary<string, string>();
        static readonly SqliteConnection db = Abrir();

        string usuario;
        string empresa;

        static SqliteConnection Abrir()
        {
            SqliteConnection conexion = new SqliteConnection("Data Source=:memory:");
            conexion.Open();
            return conexion;
        }

        /// <summary>Runs sql with valores bound as @p1, @p2, ... and returns the rows it read.</summary>
        static object[] Consultar(string sql, params object[] valores)
        {
            lock (db)
            {
                using (SqliteCommand cmd = new SqliteCommand(sql, db))
                {
                    for (int i = 0; valores != null && i < valores.Length; i++)
                    {
                        cmd.Parameters.AddWithValue("@p" + (i + 1), valores[i] ?? DBNull.Value);
                    }
                    List<object> filas = new List<object>();
                    using (SqliteDataReader reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            object[] fila = new object[reader.FieldCount];
                            reader.GetValues(fila);
                            filas.Add(fila.Select(v => v is DBNull ? null : v).ToArray());
                        }
                    }
                    return filas.ToArray();
                }
            }
        }

        void Sesion()
        {
            if (usuario == null)
            {
                throw new FaultException("Debe iniciar sesión");
            }
        }

        #region AppServer Methods

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            List<object> fallidas = new List<object>();
            foreach (object[] fila in (object[])Delta)
            {
                string marcas = string.Join(",", fila.Select((v, i) => "@p" + (i + 1)));
                try
                {
                    Consultar("INSERT INTO " + ProviderName + " VALUES (" + marcas + ")", fila);
                }
                catch (SqliteException)
                {
                    fallidas.Add(fila);
                }
            }
            ErrorCount = fallidas.Count;
            return fallidas.Count == 0 ? null : fallidas.ToArray();
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            object[] filas = Consultar(CommandText == "" ? "SELECT * FROM " + ProviderName : CommandText, Params);
            if (Count != -1)
            {
                filas = filas.Take(Count).ToArray();
            }
            RecsOut = filas.Length;
            return filas;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            return string.Join(",", Consultar("SELECT name FROM sqlite_master WHERE type = 'table' ORDER BY name").Select(f => ((object[])f)[0]));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            return Consultar("PRAGMA table_info(" + ProviderName + ")").Select(f => ((object[])f)[1]).ToArray();
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            object clave = ((object[])AS_GetParams(ProviderName, ref OwnerData))[0];
            return Consultar("SELECT * FROM " + ProviderName + " WHERE " + clave + " = @p1", ((object[])Row)[0]).FirstOrDefault();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Consultar(CommandText, Params as object[]);
        }

        #endregion

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string clave;
            if (Usuarios.TryGetValue((string)pDataIN[0], out clave) && clave == (string)pDataIN[1])
            {
                usuario = (string)pDataIN[0];
                pDataOUT = new object[] { usuario };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave no válidos";
            return 1;
        }

        #region "Funciones Específicas"

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Consultar("CREATE TABLE IF NOT EXISTS SALIDAS (CODIGO, USUARIO, EMPRESA, FECHA)");
            Consultar("INSERT INTO SALIDAS VALUES (@p1, @p2, @p3, @p4)", pStCodProg, usuario, empresa, DateTime.Now);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            Consultar("CREATE TABLE IF NOT EXISTS PROGRAMAS (CODIGO, RUTA)");
            pDataOUT = pArrPrograma.Select(codigo =>
            {
                object[] filas = Consultar("SELECT RUTA FROM PROGRAMAS WHERE CODIGO = @p1", codigo);
                return (object)(filas.Length == 0 ? "" : ((object[])filas[0])[0] + " " + pStParams);
            }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            Consultar("CREATE TABLE IF NOT EXISTS RMT (DATOS)");
            Consultar("INSERT INTO RMT VALUES (@p1)", string.Join("|", pDataIN));
            return Convert.ToInt32(((object[])Consultar("SELECT COUNT(*) FROM RMT")[0])[0]);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            empresa = (string)pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            try
            {
                pDataOUT = Consultar((string)pDataIN[0], pDataIN.Skip(1).ToArray());
                pStError = "";
                return 0;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 1;
            }
        }

        #endregion
    }
}
