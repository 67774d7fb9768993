using System;
using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel to the service named serviceName on the server whose base address is
    /// baseAddress (for example net.tcp://localhost:8523/ and KBiMovsoWCF).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string baseAddress, string serviceName)
        {
            EndpointAddress address = new EndpointAddress(new Uri(new Uri(baseAddress), serviceName));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
