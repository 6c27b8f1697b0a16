// Stand-in for the application server, which can't be had here: a plain WCF service on net.tcp
// that answers IKNmPlinaWCF from what each session sends, with providers kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KactusDiscovery;
using KNmPlinaBD.ServiceReference;

namespace KNmPlinaServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servidor : IKNmPlinaWCF
    {
        /// <summary>
        /// Filas de cada proveedor y sus parámetros, mientras el servidor corre.
        /// </summary>
        private static readonly Dictionary<string, List<object[]>> proveedores = new Dictionary<string, List<object[]>>();
        private static readonly Dictionary<string, object[]> parametros = new Dictionary<string, object[]>();

        /// <summary>
        /// Espera antes de atender cada llamada salvo ProgramLogin; las pruebas la usan para vencer
        /// el tiempo de espera del cliente.
        /// </summary>
        public static TimeSpan Demora = TimeSpan.Zero;

        private string usuario;
        private object empresa;

        /// <summary>
        /// Abre el servidor en net.tcp://localhost:PUERTO/IKNmPlinaWCF.
        /// </summary>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servidor), new Uri("net.tcp://localhost:" + puerto + "/"));
            TiposConocidosBehavior.Aplicar(host.AddServiceEndpoint(typeof(IKNmPlinaWCF), new NetTcpBinding(SecurityMode.None), "IKNmPlinaWCF").Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Abrir(puerto);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + puerto + "/IKNmPlinaWCF; Enter para terminar.");
            Console.ReadLine();
            host.Close();
        }

        /// <summary>
        /// Muestra la llamada y exige que la sesión haya ingresado un usuario.
        /// </summary>
        private void Llamada(string operacion, object nombre)
        {
            Console.WriteLine(operacion + " " + nombre);
            System.Threading.Thread.Sleep(Demora);
            if (usuario == null)
                throw new FaultException("No ha ingresado ningún usuario");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string user = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            Console.WriteLine("ProgramLogin " + user);
            pDataOUT = null;
            if (string.IsNullOrEmpty(user))
            {
                pStError = "Falta el usuario";
                return 1;
            }
            usuario = user;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates", ProviderName);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    proveedores[ProviderName] = new List<object[]>();
                proveedores[ProviderName].AddRange(((object[])Delta).Cast<object[]>());
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords", ProviderName);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    throw new FaultException("No existe el proveedor " + ProviderName);
                parametros[ProviderName] = Params;
                object[] filas = proveedores[ProviderName].Take(Count == -1 ? int.MaxValue : Count).ToArray<object>();
                RecsOut = filas.Length;
                return filas;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest", ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames", "");
            lock (proveedores)
                return proveedores.Keys.ToArray<object>();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams", ProviderName);
            lock (proveedores)
                return parametros.ContainsKey(ProviderName) ? parametros[ProviderName] : null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest", ProviderName);
            lock (proveedores)
            {
                if (!proveedores.ContainsKey(ProviderName))
                    return null;
                return proveedores[ProviderName].FirstOrDefault(f => Equals(f[0], ((object[])Row)[0]));
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute", ProviderName + " " + CommandText);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", "");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", string.Join(",", pArrPrograma));
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe" + (string.IsNullOrEmpty(pStParams) ? "" : " " + pStParams))).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", "");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN[0]);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", "");
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
