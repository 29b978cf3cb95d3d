// Stand-in for the application server that KNmPamde reaches: hosts AppServerService over net.tcp
// for a local run. Usage: AppServer.exe PORT user=password [user=password ...]
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.ServiceModel.Channels;
    using System.ServiceModel.Description;
    using System.ServiceModel.Dispatcher;
    using System.Threading;
    using System.Xml;
    using KNmPamdeBD.ServiceReference;

    class Program
    {
        static void Main(string[] args)
        {
            foreach (string par in args.Skip(1))
            {
                string[] partes = par.Split(new[] { '=' }, 2);
                AppServerService.Usuarios[partes[0]] = partes[1];
            }

            ServiceHost host = new ServiceHost(typeof(AppServerService), new Uri("net.tcp://localhost:" + args[0]));
            ServiceEndpoint ep = host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None), "KNmPamdeWCF");
            // Mono ignores [ServiceKnownType] on synchronous operations: every serializer gets object[].
            foreach (OperationDescription op in ep.Contract.Operations)
            {
                op.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                op.Behaviors.Add(new SerializadorConArreglos(op));
            }
            host.Description.Behaviors.Add(new ManejadorDeFallas());
            host.Open();
            Console.WriteLine("AppServer escuchando en " + ep.Address.Uri);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    class SerializadorConArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorConArreglos(OperationDescription op) : base(op) { }

        static IEnumerable<Type> ConArreglos(IEnumerable<Type> knownTypes)
        {
            return (knownTypes ?? new Type[0]).Concat(new[] { typeof(object[]) });
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, ConArreglos(knownTypes));
        }

        public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
        {
            return new DataContractSerializer(type, name, ns, ConArreglos(knownTypes));
        }
    }

    /// <summary>
    /// A FaultException thrown under Mono never reaches a .NET client; this builds the fault with the
    /// exception's text and relates it to the request, so it arrives as a FaultException.
    /// </summary>
    class ManejadorDeFallas : IServiceBehavior, IErrorHandler
    {
        public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
        {
            foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
            {
                dispatcher.ErrorHandlers.Add(this);
            }
        }

        public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }

        public void Validate(ServiceDescription description, ServiceHostBase host) { }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // As in WCF, an exception that is not a FaultException is an internal fault of the
            // service, and the client faults its session channel on it.
            FaultCode codigo = error is FaultException ? FaultCode.CreateSenderFaultCode(null)
                : FaultCode.CreateReceiverFaultCode(new FaultCode("InternalServiceFault", "http://schemas.microsoft.com/net/2005/12/windowscommunicationfoundation/dispatcher"));
            fault = Message.CreateMessage(version, codigo, error.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
            fault.Headers.RelatesTo = OperationContext.Current.IncomingMessageHeaders.MessageId;
        }
    }
}
