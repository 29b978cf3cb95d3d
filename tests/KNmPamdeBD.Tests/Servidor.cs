using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using KNmPamdeBD;
using Xunit;

namespace KNmPamdeBD.Tests
{
    /// <summary>
    /// Runs the stand-in server of stubs/AppServer under mono on a free port of localhost.
    /// </summary>
    public sealed class Servidor : IDisposable
    {
        public const string Usuario = "ana", Clave = "secreto";
        public readonly int Puerto;
        Process proceso;

        public Servidor()
        {
            // Port 0 lets the system pick a free port, which is then released for the server to
            // take.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            Iniciar();
        }

        public void Iniciar(string usuarios = Usuario + "=" + Clave)
        {
            // Walks up from the test output folder to the folder that holds KNmPamdeBD.slnx.
            string carpeta = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(carpeta, "KNmPamdeBD.slnx"))) carpeta = Path.GetDirectoryName(carpeta);
            string exe = Directory.GetFiles(Path.Combine(carpeta, "stubs", "AppServer", "bin"), "AppServer.exe", SearchOption.AllDirectories)[0];
            proceso = Process.Start(new ProcessStartInfo("mono", exe + " " + Puerto + " " + usuarios) { RedirectStandardOutput = true });
            // Blocks until the server prints its first line after opening its host; null means the
            // process ended without starting.
            if (proceso.StandardOutput.ReadLine() == null) throw new InvalidOperationException("AppServer no inició");
        }

        public void Detener()
        {
            proceso.Kill();
            proceso.WaitForExit();
        }

        /// <summary>A KNmPamde as a client program sets it up: Set_Appserver, then ProgramLogin.</summary>
        public KNmPamde Conectar()
        {
            KNmPamde kactus = new KNmPamde();
            kactus.Set_Appserver("localhost:" + Puerto, "KNmPamdeWCF");
            // Fails the calling test if the login is refused.
            Assert.Equal(0, kactus.ProgramLogin(new object[] { Usuario, Clave }, out _, out _));
            return kactus;
        }

        public void Dispose() => Detener();
    }
}
