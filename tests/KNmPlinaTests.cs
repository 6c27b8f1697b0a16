/*
 * Runs a client object against a local test server and checks its results, messages and recovery.
 * Each test instance takes its own port from a shared counter; Conectar opens the server there and
 * points a new client at it, and Ingresar also logs in. Reiniciar restarts the server on the same
 * port. The server's sessions die with it, but its static provider rows stay because the process
 * goes on. The server delay Demora is static and shared, so Dispose resets it together with
 * closing the host.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;
using KNmPlinaBD;
using KNmPlinaServer;
using Xunit;

/// <summary>
/// Cada prueba abre el servidor de prueba en un puerto propio y usa KNmPlina como un cliente.
/// </summary>
public class KNmPlinaTests : IDisposable
{
    /// <summary>
    /// Interlocked.Increment makes the first instance use 18601, the next 18602, and so on, so no
    /// two instances in this process share a port.
    /// </summary>
    private static int siguientePuerto = 18600;
    private ServiceHost host;
    private readonly int puerto = Interlocked.Increment(ref siguientePuerto);
    /// <summary>
    /// Passed by ref as OwnerData everywhere and never set, so it stays null.
    /// </summary>
    private object owner;

    public void Dispose()
    {
        // The host is null when a test never connected, as in Llamada_SinSetAppserverFalla.
        host?.Abort();
        Servidor.Demora = TimeSpan.Zero;
    }

    /// <summary>
    /// Abre el servidor y devuelve un KNmPlina conectado a él.
    /// </summary>
    private KNmPlina Conectar()
    {
        host = Servidor.Abrir(puerto);
        KNmPlina plina = new KNmPlina();
        plina.Set_Appserver("localhost", puerto.ToString());
        return plina;
    }

    /// <summary>
    /// Conecta e ingresa con el usuario dado.
    /// </summary>
    private KNmPlina Ingresar(string usuario = "ana")
    {
        KNmPlina plina = Conectar();
        object salida; string error;
        // The return code is ignored, so Ingresar("") gives a client whose login was rejected; the
        // last test relies on this.
        plina.ProgramLogin(new object[] { usuario, "clave" }, out salida, out error);
        return plina;
    }

    /// <summary>
    /// Reinicia el servidor en el mismo puerto; la próxima llamada encuentra la conexión caída.
    /// </summary>
    private void Reiniciar()
    {
        // Abort drops every open session, so the next call on the old channel meets a lost
        // connection.
        host.Abort();
        host = Servidor.Abrir(puerto);
    }

    [Fact]
    public void ProgramLogin_IngresaUsuarioYRechazaUsuarioVacio()
    {
        KNmPlina plina = Conectar();
        object salida; string error;

        Assert.Equal(0, plina.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        Assert.Equal(new object[] { "ana" }, salida);
        Assert.Equal(1, plina.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
        Assert.Equal("Falta el usuario", error);
    }

    [Fact]
    public void Proveedor_GuardaLeeYBuscaFilas()
    {
        KNmPlina plina = Ingresar();
        int errores, recs;
        // The test expects this value to reach the server as new object[] { 7 }, which
        // AS_GetParams returns, and to come back through the ref as "".
        object pars = 7;

        // The server returns null here; the test expects DBNull.Value from the client.
        Assert.Equal(DBNull.Value, plina.AS_ApplyUpdates("clientes", new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } }, 0, out errores, ref owner));
        Assert.Contains("clientes", (object[])plina.AS_GetProviderNames());
        // Count 1 takes only the first of the two rows just stored.
        Assert.Single((object[])plina.AS_GetRecords("clientes", 1, out recs, 0, null, ref pars, ref owner));
        Assert.Equal(1, recs);
        Assert.Equal("", pars);
        Assert.Equal(new object[] { 7 }, plina.AS_GetParams("clientes", ref owner));
        // The server matches rows on their first element, so key 2 finds { 2, "dos" }.
        Assert.Equal(new object[] { 2, "dos" }, plina.AS_RowRequest("clientes", new object[] { 2 }, 0, ref owner));
        plina.AS_Execute("clientes", "borrar", ref pars, ref owner);
    }

    [Fact]
    public void AS_DataRequest_DevuelveElArregloYEnviaDBNullComoVacio()
    {
        KNmPlina plina = Ingresar();

        Assert.Equal(new object[] { 1, new object[] { "a" } }, plina.AS_DataRequest("clientes", new object[] { 1, new object[] { "a" } }));
        // DBNull.Value is expected to arrive at the server as { "" }, which it echoes.
        Assert.Equal(new object[] { "" }, plina.AS_DataRequest("clientes", DBNull.Value));
    }

    [Fact]
    public void Generic_DevuelveDatosYLongitud()
    {
        KNmPlina plina = Ingresar();
        object salida;

        Assert.Equal(2, plina.Generic(new object[] { "a", 3 }, out salida));
        Assert.Equal(new object[] { "a", 3 }, salida);
        // For the same reason the server gets { "" } and returns its length, 1.
        Assert.Equal(1, plina.Generic(DBNull.Value, out salida));
        Assert.Equal(new object[] { "" }, salida);
    }

    [Fact]
    public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
    {
        // The server and the test run on one machine, so a one-minute margin on each side is
        // enough.
        Assert.InRange(Ingresar().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void AsignaEmpresaYActualizarSalidas_CorrenYRechazanValorSinArreglo()
    {
        KNmPlina plina = Ingresar();

        plina.AsignaEmpresa(new object[] { "01" });
        plina.ActualizarSalidas("NM001");
        // A plain string instead of an array is expected to fail with COMException.
        Assert.Throws<COMException>(() => plina.AsignaEmpresa("01"));
    }

    [Fact]
    public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
    {
        object salida;
        Ingresar().BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "-x", "A", "ana", out salida);

        Assert.Equal(new object[] { "NM001.exe -x", "NM002.exe -x" }, salida);
    }

    [Fact]
    public void GenerarRMT_DevuelveElNumeroDeDatos()
    {
        Assert.Equal(3, Ingresar().GenerarRMT(new object[] { 1, 2, 3 }));
    }

    [Fact]
    public void EjecutarSQL_DevuelveCeroYLosDatos()
    {
        object salida; string error;

        Assert.Equal(0, Ingresar().EjecutarSQL(new object[] { "SELECT 1" }, out salida, out error));
        Assert.Equal(new object[] { "SELECT 1" }, salida);
        Assert.Equal("", error);
    }

    [Fact]
    public void Dispose_CierraElCanal()
    {
        KNmPlina plina = Ingresar();
        plina.Dispose();

        // After Dispose every call is expected to fail.
        Assert.Throws<COMException>(() => plina.BuscarFechaServidor());
    }

    [Fact]
    public void Llamada_SinSetAppserverFalla()
    {
        Assert.Throws<COMException>(() => new KNmPlina().AS_GetProviderNames());
    }

    [Fact]
    public void Llamada_SinIngresoOProveedorDesconocidoLlevaElMensajeDelServidor()
    {
        KNmPlina plina = Conectar();
        int recs;
        object pars = null, salida;
        string error;

        // The server's fault text is expected as the COMException message, because no user has
        // logged in yet.
        Assert.Equal("No ha ingresado ningún usuario", Assert.Throws<COMException>(() => plina.GenerarRMT(new object[0])).Message);
        plina.ProgramLogin(new object[] { "ana" }, out salida, out error);
        // The server names the missing provider, so the message contains "desconocido".
        Assert.Contains("desconocido", Assert.Throws<COMException>(() => plina.AS_GetRecords("desconocido", -1, out recs, 0, "", ref pars, ref owner)).Message);
    }

    [Fact]
    public void ConexionPerdida_ReingresaYReintentaOInformaInactividad()
    {
        KNmPlina plina = Ingresar();
        int errores, recs;
        object pars = null, salida;

        // The row is kept in the server's static table, so it survives the restarts below.
        plina.AS_ApplyUpdates("reintento", new object[] { new object[] { 1 } }, 0, out errores, ref owner);
        Reiniciar();
        // The first restart must be survived: the test expects the read to succeed and still find
        // the one row.
        Assert.Single((object[])plina.AS_GetRecords("reintento", -1, out recs, 0, "", ref pars, ref owner));
        Reiniciar();
        // After a second restart the test expects the inactivity message instead of a retry.
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => plina.Generic(new object[] { 1 }, out salida)).Message);
    }

    [Fact]
    public void TiempoVencido_NoReenviaActualizacionNiSQL()
    {
        KNmPlina plina = Conectar();
        int errores, recs;
        object pars = null, salida = null;
        string error = null;
        // Tras un tiempo vencido el canal queda inservible: se vuelve a conectar e ingresar.
        Action reingresar = () =>
        {
            // Set_Appserver runs on every call of this lambda because a channel that timed out
            // cannot be used again.
            plina.Set_Appserver("localhost", puerto.ToString());
            // ProgramLogin never waits for Demora in the server, so login succeeds even while
            // calls are slowed.
            plina.ProgramLogin(new object[] { "ana" }, out salida, out error);
            ((IContextChannel)typeof(KNmPlina).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(plina)).OperationTimeout = TimeSpan.FromSeconds(1);
        };

        // Two seconds of server delay against the one-second client timeout make every other call
        // time out.
        Servidor.Demora = TimeSpan.FromSeconds(2);
        reingresar();
        // The server still stores the row after its delay, so the "lento" provider ends up with
        // one row.
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => plina.AS_ApplyUpdates("lento", new object[] { new object[] { 1 } }, 0, out errores, ref owner)).Message);
        reingresar();
        Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => plina.EjecutarSQL(new object[] { 1 }, out salida, out error)).Message);
        // Without this reset the final read would time out too.
        Servidor.Demora = TimeSpan.Zero;
        reingresar();
        // Exactly one row proves that the timed-out update was not sent a second time.
        Assert.Single((object[])plina.AS_GetRecords("lento", -1, out recs, 0, "", ref pars, ref owner));
    }

    [Fact]
    public void ConexionPerdida_ConIngresoRechazadoLlevaElErrorDelServidor()
    {
        KNmPlina plina = Ingresar("");
        int recs;
        object pars = null;

        Reiniciar();
        // The first login was rejected, so after the restart the test expects the login error text
        // to be carried in the exception.
        Assert.Equal("Falta el usuario", Assert.Throws<COMException>(() => plina.AS_GetRecords("clientes", -1, out recs, 0, "", ref pars, ref owner)).Message);
    }
}
