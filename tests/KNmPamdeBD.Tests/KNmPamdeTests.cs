using System;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmPamdeBD.Tests
{
    /// <summary>Each call of KNmPamde against one stand-in server; each test writes its own tables.</summary>
    public class KNmPamdeTests : IClassFixture<Servidor>
    {
        /// <summary>
        /// One instance is shared by every test of the class; xUnit starts it before the first test
        /// and disposes it after the last.
        /// </summary>
        readonly Servidor servidor;

        public KNmPamdeTests(Servidor servidor) => this.servidor = servidor;

        static object[] Sql(KNmPamde kactus, string sql, params object[] valores)
        {
            // Builds EjecutarSQL's input as the SQL text followed by the values, fails the test on
            // a non-zero result and returns the rows.
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { sql }.Concat(valores).ToArray(), out object filas, out string error));
            return (object[])filas;
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuario_ORechazaLaClave()
        {
            using KNmPamde kactus = new KNmPamde();
            kactus.Set_Appserver("localhost:" + servidor.Puerto, "KNmPamdeWCF");

            // A wrong password is reported through the return value 1 and the message, not through
            // an exception.
            Assert.Equal(1, kactus.ProgramLogin(new object[] { Servidor.Usuario, "mala" }, out _, out string error));
            Assert.Equal("Usuario o clave no válidos", error);
            // A plain string in place of the object array is expected to surface as a COMException
            // rather than as a return code.
            Assert.Throws<COMException>(() => kactus.ProgramLogin("ana", out _, out _));

            Assert.Equal(0, kactus.ProgramLogin(new object[] { Servidor.Usuario, Servidor.Clave }, out object datos, out _));
            Assert.Equal(new object[] { Servidor.Usuario }, datos);
        }

        [Fact]
        public void AS_GetRecords_LeeLasFilas_ConCountYParams()
        {
            using KNmPamde kactus = servidor.Conectar();
            Sql(kactus, "CREATE TABLE LECTURA (ID, NOMBRE)");
            Sql(kactus, "INSERT INTO LECTURA VALUES (1, 'uno'), (2, 'dos'), (3, NULL)");
            object parametros = DBNull.Value, owner = null;

            object filas = kactus.AS_GetRecords("LECTURA", -1, out int leidas, 0, null, ref parametros, ref owner);
            // SQLite integers come back as long (1L), and a NULL column comes back as null.
            Assert.Equal(new object[] { new object[] { 1L, "uno" }, new object[] { 2L, "dos" }, new object[] { 3L, null } }, filas);
            Assert.Equal(3, leidas);
            // The ref argument is overwritten: after the call parametros is expected to hold "".
            Assert.Equal("", parametros);

            // With Count 2 only the first two of the three rows come back, and RecsOut counts the
            // rows returned, not the rows in the table.
            Assert.Equal(2, ((object[])kactus.AS_GetRecords("LECTURA", 2, out leidas, 0, "", ref parametros, ref owner)).Length);
            Assert.Equal(2, leidas);

            parametros = DBNull.Value;
            // An empty provider name with CommandText runs that text; DBNull.Value as parameters
            // is expected to bind @p1 to "".
            Assert.Equal(new object[] { new object[] { "" } }, kactus.AS_GetRecords("", -1, out _, 0, "SELECT @p1", ref parametros, ref owner));
            parametros = 5;
            // A single value that is not an array is bound as @p1, so 5 comes back as 5L.
            Assert.Equal(new object[] { new object[] { 5L } }, kactus.AS_GetRecords("", -1, out _, 0, "SELECT @p1", ref parametros, ref owner));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdates_InsertaLasFilas_YCuentaLasQueFallan()
        {
            using KNmPamde kactus = servidor.Conectar();
            Sql(kactus, "CREATE TABLE CAMBIOS (ID PRIMARY KEY, NOMBRE)");
            object owner = null;

            object resultado = kactus.AS_ApplyUpdates("CAMBIOS", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, -1, out int errores, ref owner);
            // Success with no failed rows gives DBNull.Value, not null.
            Assert.Equal(DBNull.Value, resultado);
            Assert.Equal(0, errores);
            Assert.Equal(new object[] { new object[] { 1L, "uno" }, new object[] { 2L, "dos" } }, Sql(kactus, "SELECT * FROM CAMBIOS"));

            // Key 1 already exists, so that row fails while row 3 is still inserted; ErrorCount is
            // 1.
            resultado = kactus.AS_ApplyUpdates("CAMBIOS", new object[] { new object[] { 1, "repetido" }, new object[] { 3, "tres" } }, -1, out errores, ref owner);
            Assert.Equal(1, errores);
            // The failed row comes back as it was sent, so its key is the int 1 and not the long
            // 1L.
            Assert.Equal(new object[] { new object[] { 1, "repetido" } }, resultado);
        }

        [Fact]
        public void AS_Execute_EjecutaConParametros()
        {
            using KNmPamde kactus = servidor.Conectar();
            Sql(kactus, "CREATE TABLE EJECUCION (ID, NOMBRE)");
            object parametros = new object[] { 7, "siete" }, owner = null;

            kactus.AS_Execute("EJECUCION", "INSERT INTO EJECUCION VALUES (@p1, @p2)", ref parametros, ref owner);

            Assert.Equal(new object[] { new object[] { 7L, "siete" } }, Sql(kactus, "SELECT * FROM EJECUCION"));
        }

        [Fact]
        public void AS_GetProviderNames_YAS_GetParams_DescribenLasTablas()
        {
            using KNmPamde kactus = servidor.Conectar();
            Sql(kactus, "CREATE TABLE PROVEEDOR (CODIGO, DESCRIPCION)");
            object owner = null;

            // Contains rather than Equal, because tables of the other tests can show up in the
            // same list.
            Assert.Contains("PROVEEDOR", ((string)kactus.AS_GetProviderNames()).Split(','));
            // Column names come back in declaration order.
            Assert.Equal(new object[] { "CODIGO", "DESCRIPCION" }, kactus.AS_GetParams("PROVEEDOR", ref owner));
        }

        [Fact]
        public void AS_RowRequest_YAS_DataRequest()
        {
            using KNmPamde kactus = servidor.Conectar();
            Sql(kactus, "CREATE TABLE FILAS (ID, NOMBRE)");
            Sql(kactus, "INSERT INTO FILAS VALUES (1, 'uno'), (2, 'dos')");
            object owner = null;

            // The row is looked up by the table's first column (ID) against the first item of Row;
            // with no match the result is null.
            Assert.Equal(new object[] { 2L, "dos" }, kactus.AS_RowRequest("FILAS", new object[] { 2 }, 0, ref owner));
            Assert.Null(kactus.AS_RowRequest("FILAS", new object[] { 9 }, 0, ref owner));

            Assert.Equal(new object[] { "a", 1 }, kactus.AS_DataRequest("FILAS", new object[] { "a", 1 }));
            // DBNull.Value as Data is expected back as an array holding one empty string.
            Assert.Equal(new object[] { "" }, kactus.AS_DataRequest("FILAS", DBNull.Value));
            // Unlike server faults, a plain string as Data is expected to throw
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => kactus.AS_DataRequest("FILAS", "a"));
        }

        [Fact]
        public void FuncionesEspecificas_Responden_SegunLaEntrada()
        {
            using KNmPamde kactus = servidor.Conectar();

            // Generic returns the number of items it got and hands them back unchanged.
            Assert.Equal(2, kactus.Generic(new object[] { "x", 3 }, out object salida));
            Assert.Equal(new object[] { "x", 3 }, salida);
            // Client and server share one machine, so the server's clock must be within a minute
            // of the local one.
            Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            int rmt = kactus.GenerarRMT(new object[] { "a", "b" });
            // GenerarRMT returns the row count of RMT after its insert, so the second call gives
            // exactly one more; the first value is unknown because the table is shared.
            Assert.Equal(rmt + 1, kactus.GenerarRMT(new object[] { "c" }));
            // The items of one call are stored as a single text joined with "|".
            Assert.Contains(new object[] { "a|b" }, Sql(kactus, "SELECT DATOS FROM RMT"));

            // IF NOT EXISTS, because BuscarPathProgramaArreglo may already have created the same
            // table.
            Sql(kactus, "CREATE TABLE IF NOT EXISTS PROGRAMAS (CODIGO, RUTA)");
            Sql(kactus, "INSERT INTO PROGRAMAS VALUES ('NOM', '/kactus/nomina')");
            kactus.BuscarPathProgramaArreglo(new object[] { "NOM", "NADA" }, "-e 1", "A", Servidor.Usuario, out object rutas);
            // A known code gives its path, a space and the parameters, as in "/kactus/nomina -e
            // 1"; an unknown code gives "".
            Assert.Equal(new object[] { "/kactus/nomina -e 1", "" }, rutas);

            kactus.AsignaEmpresa(new object[] { "EMP9" });
            kactus.ActualizarSalidas("PRG9");
            // ActualizarSalidas records the logged-in user and the company given to AsignaEmpresa
            // earlier in the same session.
            Assert.Equal(new object[] { new object[] { Servidor.Usuario, "EMP9" } }, Sql(kactus, "SELECT USUARIO, EMPRESA FROM SALIDAS WHERE CODIGO = @p1", "PRG9"));
        }

        [Fact]
        public void EjecutarSQL_DevuelveFilas_OElError()
        {
            using KNmPamde kactus = servidor.Conectar();

            Assert.Equal(new object[] { new object[] { 3L, "b" } }, Sql(kactus, "SELECT @p1 + 1, @p2", 2, "b"));
            // An SQL error comes back as the result 1 with SQLite's message, not as an exception.
            Assert.Equal(1, kactus.EjecutarSQL(new object[] { "SELECT * FROM NO_EXISTE" }, out _, out string error));
            Assert.Contains("no such table", error);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            using KNmPamde kactus = new KNmPamde();
            kactus.Set_Appserver("localhost:" + servidor.Puerto, "KNmPamdeWCF");

            // Without ProgramLogin the server refuses the call, and its fault text arrives as the
            // message of a COMException.
            Assert.Equal("Debe iniciar sesión", Assert.Throws<COMException>(() => kactus.GenerarRMT(new object[] { "x" })).Message);
        }
    }
}
