using System.ServiceModel;
using System.Threading;
using KNmPlinaBD;
using KNmPlinaServer;
using Xunit;

public class KNmPlinaTests
{
    private static int siguientePuerto = 18600;

    /// <summary>
    /// Abre el servidor de prueba en un puerto propio y devuelve un KNmPlina conectado a él.
    /// </summary>
    private static KNmPlina Conectar(out ServiceHost host, out string puerto)
    {
        puerto = Interlocked.Increment(ref siguientePuerto).ToString();
        host = Servidor.Abrir(int.Parse(puerto));
        KNmPlina plina = new KNmPlina();
        plina.Set_Appserver("localhost", puerto);
        return plina;
    }

    [Fact]
    public void ProgramLogin_IngresaUsuarioYRechazaUsuarioVacio()
    {
        ServiceHost host; string puerto;
        KNmPlina plina = Conectar(out host, out puerto);
        object salida; string error;

        Assert.Equal(0, plina.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        Assert.Equal(new object[] { "ana" }, salida);
        Assert.Equal(1, plina.ProgramLogin(new object[] { "", "clave" }, out salida, out error));
        Assert.Equal("Falta el usuario", error);
        host.Abort();
    }
}
