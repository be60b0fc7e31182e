using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF de T hacia el servidor de aplicaciones.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        /// <param name="servidor">IP o Nombre del Servidor</param>
        /// <param name="puerto">Puerto del Servidor</param>
        public ServiceWrapper(String servidor, String puerto)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + servidor + ":" + puerto + "/"));
            Channel = factory.CreateChannel();
        }
    }
}
