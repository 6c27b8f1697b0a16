using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal hacia el servidor de aplicaciones: net.tcp sin seguridad en
    /// net.tcp://HOST:PUERTO/ seguido del nombre del contrato.
    /// </summary>
    /// <typeparam name="T">Contrato de servicio.</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal creado en el constructor.
        /// </summary>
        public T Channel { get; private set; }

        /// <param name="host">Nombre del servidor de aplicaciones.</param>
        /// <param name="puerto">Puerto TCP del servidor de aplicaciones.</param>
        public ServiceWrapper(string host, string puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                "net.tcp://" + host + ":" + puerto + "/" + typeof(T).Name);
            TiposConocidosBehavior.Aplicar(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }
}
