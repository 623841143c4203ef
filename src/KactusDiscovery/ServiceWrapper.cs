using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    // Abre un canal del contrato T hacia el servidor de aplicaciones:
    // net.tcp://{servidor}:{puerto}/{nombre del contrato sin la I inicial}
    public class ServiceWrapper<T>
    {
        private T channel;

        public ServiceWrapper(string servidor, string puerto)
        {
            string nombre = typeof(T).Name;
            if (nombre.StartsWith("I"))
                nombre = nombre.Substring(1);
            EndpointAddress direccion = new EndpointAddress(String.Format("net.tcp://{0}:{1}/{2}", servidor, puerto, nombre));
            // Transport security must match the server's binding or the channel cannot open.
            ChannelFactory<T> fabrica = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport), direccion);
            channel = fabrica.CreateChannel();
        }

        public T Channel
        {
            get { return channel; }
        }
    }
}
