using System.ServiceModel;

namespace ValreviaDiscovery
{
    /// <summary>
    /// Opens a session channel to the business service. machine is the machine where the service is
    /// installed (a host name, with ":port" where the port is not the default) and database the
    /// processes database, which names the service's address on that machine.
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
