/*
 * Checks how KNmPamde behaves when its server restarts and when it is disposed. Each test starts
 * its own Servidor, because restarting or faulting a shared one would disturb other tests.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

namespace KNmPamdeBD.Tests
{
    /// <summary>Lost and closed connections, each test on its own stand-in server.</summary>
    public class ReconexionTests
    {
        /// <summary>
        /// Expected at the end of the COMException message when the session on the server was lost.
        /// </summary>
        const string Inactividad = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        [Fact]
        public void TrasReiniciarElServidor_SeReconectaConElMismoLogin()
        {
            using Servidor servidor = new Servidor();
            using KNmPamde kactus = servidor.Conectar();
            object parametros = DBNull.Value, owner = null;

            servidor.Detener();
            servidor.Iniciar();
            // After the restart the first call is expected to fail with the inactivity message,
            // and the next call to succeed under the same login.
            Assert.EndsWith(Inactividad, Assert.Throws<COMException>(() => kactus.BuscarFechaServidor()).Message);
            Assert.Equal(new object[] { new object[] { 1L } }, kactus.AS_GetRecords("", -1, out _, 0, "SELECT 1", ref parametros, ref owner));

            servidor.Detener();
            servidor.Iniciar();
            // After this restart the test expects EjecutarSQL to succeed on its first try.
            Assert.Equal(0, kactus.EjecutarSQL(new object[] { "SELECT 1" }, out object filas, out _));
            Assert.Equal(new object[] { new object[] { 1L } }, filas);

            servidor.Detener();
            servidor.Iniciar("otro=clave");
            // The restarted server no longer knows the login, so the login's error arrives as a
            // COMException.
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "SELECT 1" }, out _, out _)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal_OAbortaElFallido()
        {
            using Servidor servidor = new Servidor();
            KNmPamde abierto = servidor.Conectar();
            abierto.Dispose();
            // A call after Dispose fails with a COMException naming ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => abierto.BuscarFechaServidor()).Message);

            // A service error that is not a FaultException faults the session channel. Its server
            // is this test's own: Mono holds off the next connection for a while after an abort.
            KNmPamde fallido = servidor.Conectar();
            object parametros = DBNull.Value, owner = null;
            Assert.Contains("no such table", Assert.Throws<COMException>(() => fallido.AS_GetRecords("NO_EXISTE", -1, out _, 0, "", ref parametros, ref owner)).Message);
            // Dispose must not throw on the channel that the fault left unusable.
            fallido.Dispose();
        }
    }
}
