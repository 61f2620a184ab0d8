using System.ServiceModel;
using System.Xml;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a session channel of contract T to the application server at
    /// net.tcp://host:port/KNmNovatWCF. The message and reader limits are raised so that data
    /// packets larger than WCF's defaults pass.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string host, string port)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas = XmlDictionaryReaderQuotas.Max;
            var address = new EndpointAddress("net.tcp://" + host + ":" + port + "/KNmNovatWCF");
            Channel = new ChannelFactory<T>(binding, address).CreateChannel();
        }
    }
}
