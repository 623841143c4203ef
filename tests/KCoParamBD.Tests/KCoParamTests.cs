/*
 * Runs KCoParam end to end against the stub Servidor hosted in this same process, so every line
 * the server prints can be captured here. xUnit builds a new instance for each test: the
 * constructor opens a host on a free loopback port and points KCoParam at it, and Dispose aborts
 * that host. ReiniciarServidor replaces the host on the same port, which drops every session and
 * drives the lost-session tests. ConRespuestaTardia shortens the channel timeout and slows the
 * server's console so that one call times out. Server faults and lost sessions are checked as
 * COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Threading;
using KCoParamBD;
using KCoParamServer;
using Xunit;

namespace KCoParamBD.Tests
{
    // Cada prueba abre el servidor sustituto en un puerto libre y usa KCoParam como el llamador Delphi.
    public class KCoParamTests : IDisposable
    {
        /// <summary>
        /// Passed to the stub on every open. It joins them with ',' for AS_GetProviderNames, giving
        /// "Clientes,Pedidos".
        /// </summary>
        static readonly string[] Proveedores = { "Clientes", "Pedidos" };
        readonly int puerto;
        ServiceHost host;
        readonly KCoParam kcoparam = new KCoParam();

        public KCoParamTests()
        {
            // Port 0 makes the system pick a free port. The listener is stopped at once so the
            // stub can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servidor.Abrir(puerto, Proveedores);
            // A test that skips Conectar reaches the server with no login, which FallaDelServidor
            // relies on.
            kcoparam.Set_Appserver("localhost", puerto.ToString());
        }

        public void Dispose()
        {
            // Abort tears the host down without waiting for open sessions. kcoparam itself is not
            // disposed here.
            host.Abort();
        }

        int Conectar(string usuario, out object salida, out string error)
        {
            // Always sends "clave" after the user, so a successful login echoes {usuario, "clave"}
            // and the server prints "ProgramLogin admin|clave".
            return kcoparam.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error);
        }

        void Conectar()
        {
            object salida;
            string error;
            Assert.Equal(0, Conectar("admin", out salida, out error));
        }

        // El servidor se pierde: se cierra y se abre otro en el mismo puerto, con sesiones nuevas.
        void ReiniciarServidor()
        {
            // Closing ends every session. The stub creates a Servidor per session with conectado
            // false, so the client's old session is gone even though the address stays the same.
            host.Close();
            host = Servidor.Abrir(puerto, Proveedores);
        }

        // Devuelve lo que el servidor sustituto imprimio en la consola durante las llamadas.
        static string Capturar(StringWriter consola, Action llamadas)
        {
            // Console.Out is shared by the whole process, so this also catches lines the stub
            // prints from its service threads. The finally restores it even when an assertion
            // inside throws.
            TextWriter anterior = Console.Out;
            Console.SetOut(consola);
            try
            {
                llamadas();
            }
            finally
            {
                Console.SetOut(anterior);
            }
            return consola.ToString();
        }

        // El servidor recibe la llamada y la atiende despues del plazo del canal: la llamada falla y no se reenvia.
        string ConRespuestaTardia(Action llamada)
        {
            // Reads KCoParam's private field "com" and treats it as the WCF channel. The 1-second
            // timeout then holds for the rest of the calls in that test.
            FieldInfo canal = typeof(KCoParam).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            ((IContextChannel)canal.GetValue(kcoparam)).OperationTimeout = TimeSpan.FromSeconds(1);
            return Capturar(new ConsolaLenta(), () => Assert.Throws<COMException>(llamada));
        }

        class ConsolaLenta : StringWriter
        {
            public override void WriteLine(string valor)
            {
                // The line is recorded before the 2-second sleep, which outlasts the 1-second
                // timeout. The timed-out call therefore still shows in the output, while logins
                // are not slowed and can finish in time.
                base.WriteLine(valor);
                if (!valor.StartsWith("ProgramLogin"))
                    Thread.Sleep(2000);
            }
        }

        [Fact]
        public void ProgramLogin_DevuelveCeroConUsuarioYUnoSinEl()
        {
            object salida;
            string error;
            Assert.Equal(0, Conectar("admin", out salida, out error));
            Assert.Equal(new object[] { "admin", "clave" }, (object[])salida);
            Assert.Equal(1, Conectar("", out salida, out error));
            Assert.Equal("Falta el usuario", error);
            // For "admin" the stub would answer 0, so the expected 1 comes from the client once
            // its session is lost, not from the server's check.
            ReiniciarServidor();
            Assert.Equal(1, Conectar("admin", out salida, out error));
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Conectar();
            // Server and test share one process and clock, so one minute either way is ample.
            Assert.InRange(kcoparam.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void Generic_DevuelveElArregloYEnviaDBNullComoTextoVacio()
        {
            Conectar();
            object salida;
            Assert.Equal(2, kcoparam.Generic(new object[] { "a", 7 }, out salida));
            Assert.Equal(new object[] { "a", 7 }, (object[])salida);
            // DBNull.Value is expected to reach the server as a one-element array holding "",
            // which Generic counts as 1 and echoes back.
            Assert.Equal(1, kcoparam.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, (object[])salida);
        }

        [Fact]
        public void EjecutarSQL_DevuelveElResultadoOElErrorDelServidor()
        {
            Conectar();
            object salida;
            string error;
            Assert.Equal(0, kcoparam.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])salida);
            Assert.Equal("", error);
            Assert.Equal(1, kcoparam.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal("Falta el texto SQL", error);
            string consola = ConRespuestaTardia(() => kcoparam.EjecutarSQL(new object[] { "update t" }, out salida, out error));
            // Only one EjecutarSQL line is expected, followed by a login with the stored
            // admin|clave credentials. So the timed-out call is not resent, and the client logs in
            // again before the exception reaches the test.
            Assert.Equal("EjecutarSQL update t" + Environment.NewLine + "ProgramLogin admin|clave" + Environment.NewLine, consola);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnElementoPorPrograma()
        {
            Conectar();
            object salida;
            kcoparam.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "p", "A", "u1", out salida);
            Assert.Equal(new object[] { "NM001|p|A|u1", "NM002|p|A|u1" }, (object[])salida);
        }

        [Fact]
        public void GenerarRMTActualizarSalidasYAsignaEmpresa_LleganAlServidor()
        {
            Conectar();
            string consola = Capturar(new StringWriter(), () =>
            {
                Assert.Equal(3, kcoparam.GenerarRMT(new object[] { "a", "b", "c" }));
                kcoparam.ActualizarSalidas("NM001");
                kcoparam.AsignaEmpresa(new object[] { "E01" });
            });
            // Every line ends in NewLine, so the split leaves a trailing empty element. The order
            // shows the three calls reached the server in sequence.
            Assert.Equal(new[] { "GenerarRMT a|b|c", "ActualizarSalidas NM001", "AsignaEmpresa E01", "" },
                consola.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void AS_GetProviderNamesYGetRecords_ConvierteLosParametrosNulos()
        {
            Conectar();
            Assert.Equal("Clientes,Pedidos", kcoparam.AS_GetProviderNames());
            int registros;
            object parametros = DBNull.Value;
            object propietario = "x";
            object datos = kcoparam.AS_GetRecords("Clientes", 5, out registros, 0, null, ref parametros, ref propietario);
            // The empty middle field is CommandText, which prints empty whether it is null or "",
            // since Convert.ToString gives "" for null. The 1 is Params.Length, so DBNull arrives
            // as a one-element array.
            Assert.Equal("Clientes||1", Encoding.UTF8.GetString((byte[])datos));
            Assert.Equal(5, registros);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullCuandoElServidorNoDevuelveErrores()
        {
            Conectar();
            int errores;
            object propietario = "x";
            // The stub returns null, and the client is expected to turn it into DBNull.Value.
            // OwnerData comes back as the delta length, 3.
            Assert.Equal(DBNull.Value, kcoparam.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3 }, -1, out errores, ref propietario));
            Assert.Equal(0, errores);
            Assert.Equal(3, propietario);
            string consola = ConRespuestaTardia(() => kcoparam.AS_ApplyUpdates("Clientes", new byte[] { 1 }, -1, out errores, ref propietario));
            // The one-byte delta prints as "1 bytes", and OwnerData is still 3 from the first
            // call. The login line after it is the client reconnecting after the timeout.
            Assert.Equal("AS_ApplyUpdates Clientes|1 bytes|-1|3" + Environment.NewLine + "ProgramLogin admin|clave" + Environment.NewLine, consola);
        }

        [Fact]
        public void AS_GetParamsRowRequestDataRequestYExecute_DevuelvenLoQueHizoElServidor()
        {
            Conectar();
            object propietario = "x";
            Assert.Equal("Clientes|x", kcoparam.AS_GetParams("Clientes", ref propietario));
            Assert.Equal("Clientes|fila|2|x", kcoparam.AS_RowRequest("Clientes", "fila", 2, ref propietario));
            // The stub prints nested arrays in brackets, so {"d"} becomes "[d]".
            Assert.Equal("Pedidos|[d]", kcoparam.AS_DataRequest("Pedidos", new object[] { "d" }));
            object parametros = "p";
            kcoparam.AS_Execute("Pedidos", "borrar", ref parametros, ref propietario);
            // The stub replaces Params with its joined inputs, so this shows that the ref value
            // travels back to the caller.
            Assert.Equal("Pedidos|borrar|p|x", parametros);
        }

        [Fact]
        public void SesionPerdida_EjecutarSQLYAS_GetRecordsSeConectanDeNuevo()
        {
            Conectar();
            ReiniciarServidor();
            object salida;
            string error;
            // En Mono la sesion perdida llega como TimeoutException: EjecutarSQL falla sin reenviarse y abre la sesion nueva.
            Assert.Throws<COMException>(() => kcoparam.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            // Succeeds with no explicit Conectar. The stub rejects everything but ProgramLogin on
            // a new session, so the failed call must already have logged in again.
            Assert.Equal(0, kcoparam.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            Assert.Equal(new object[] { "select 1" }, (object[])salida);
            ReiniciarServidor();
            int registros;
            object parametros = "p";
            object propietario = "x";
            // Unlike EjecutarSQL, AS_GetRecords gets its data on the first call after the restart.
            // The "p" sent as Params again comes back as "".
            object datos = kcoparam.AS_GetRecords("Clientes", 5, out registros, 0, "", ref parametros, ref propietario);
            Assert.Equal("Clientes||1", Encoding.UTF8.GetString((byte[])datos));
            Assert.Equal("", parametros);
        }

        [Fact]
        public void SesionPerdida_GenericFallaConElMensajeDeInactividad()
        {
            Conectar();
            ReiniciarServidor();
            object salida;
            COMException error = Assert.Throws<COMException>(() => kcoparam.Generic(new object[] { "a" }, out salida));
            // The stub has no such text, so this message comes from the client itself.
            Assert.Contains("El tiempo de inactividad ha sido superado", error.Message);
        }

        [Fact]
        public void SesionPerdida_ElIngresoRechazadoFallaConSuError()
        {
            object salida;
            string error;
            Assert.Equal(1, Conectar("", out salida, out error));
            ReiniciarServidor();
            COMException fallo = Assert.Throws<COMException>(() => kcoparam.EjecutarSQL(new object[] { "select 1" }, out salida, out error));
            // Only the stub's ProgramLogin produces "Falta el usuario". After the session loss,
            // the client logs in again with the rejected empty user and raises that login's error
            // instead of running the SQL.
            Assert.Equal("Falta el usuario", fallo.Message);
        }

        [Fact]
        public void FallaDelServidor_LlegaComoCOMException()
        {
            COMException error = Assert.Throws<COMException>(() => kcoparam.BuscarFechaServidor());
            // With no login, the stub's Atender throws a FaultException, and its text arrives
            // unchanged as the COMException message.
            Assert.Equal("La sesion no ha iniciado: BuscarFechaServidor", error.Message);
        }

        [Fact]
        public void Dispose_CierraLaSesion()
        {
            Conectar();
            kcoparam.Dispose();
            // The host is still open, so the failure comes from the disposed client.
            Assert.Throws<COMException>(() => kcoparam.BuscarFechaServidor());
        }
    }
}
