using System;
using KNmPlinaBD;

/// <summary>
/// Ejemplo: ingresa en el servidor de aplicaciones y muestra su fecha.
/// Uso: mono Example.exe HOST PUERTO USUARIO CLAVE
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        KNmPlina plina = new KNmPlina();
        plina.Set_Appserver(args[0], args[1]);
        object salida;
        string error;
        int rc = plina.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
        Console.WriteLine("ProgramLogin: " + rc + " '" + error + "' " + (salida is object[] ? string.Join(",", (object[])salida) : salida));
        Console.WriteLine("BuscarFechaServidor: " + plina.BuscarFechaServidor());
        plina.Dispose();
    }
}
