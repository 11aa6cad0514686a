using System.ServiceModel;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a WCF channel of T to the application server at net.tcp://{server}/{serviceName}:
    /// server is its host and port (localhost:8523), serviceName the service's name on it (AppServer).
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string serviceName)
        {
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress("net.tcp://" + server + "/" + serviceName)).CreateChannel();
        }
    }
}
