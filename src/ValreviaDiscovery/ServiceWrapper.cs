using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens a session channel to the business service, installed on machine (a host name, with
    /// ":port" where the port is not the default) at the address that names the processes database.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public ServiceWrapper(string machine, string database)
        {
            var factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None),
                                                new EndpointAddress("net.tcp://" + machine + "/" + database));
            Channel = factory.CreateChannel();
        }

        public T Channel { get; private set; }
    }
}
