namespace KactusDiscovery
{
    using System.ServiceModel;

    /// <summary>
    /// Opens a session-based WCF channel to the service valueB of the server valueA (host:port)
    /// over net.tcp.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string valueA, string valueB)
        {
            NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
            EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + "/" + valueB);
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
