namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a session-based WCF channel to the service serviceName of the server host (host:port)
    /// over net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string serviceName)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + host + "/" + serviceName);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
