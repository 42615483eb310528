// Stand-in for the background Windows service that the tray talks to: not the real service. It hosts
// IServiceNotify at the tray's address, keeps the subscribed callback channels and, for each line on
// its standard input ("open <ip>" or "closed"), sets its state and calls back every subscriber.
// It prints each call that it receives. It also starts the upload site's stand-in (UploadSiteStub).
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using TrayApp;

namespace Stubs
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ServiceStub : IServiceNotify
    {
        // Callback channels by session: Mono hands out a new callback object on each call.
        public readonly Dictionary<String, IClientCallback> Subscribers = new Dictionary<String, IClientCallback>();
        Boolean state;
        String ip;

        static void Main()
        {
            var stub = new ServiceStub();
            stub.Host().Open();
            new UploadSiteStub().Start(UploadSiteStub.Prefix);
            Console.WriteLine("Service at {0}, upload site at {1}", WiFreeTray.ServiceAddress, UploadSiteStub.Prefix);
            String line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0 && (words[0] == "open" || words[0] == "closed"))
                    stub.Push(words[0] == "open", words.Length > 1 ? words[1] : null);
            }
        }

        public ServiceHost Host()
        {
            var host = new ServiceHost(this);
            host.AddServiceEndpoint(typeof(IServiceNotify), new NetTcpBinding(SecurityMode.None), WiFreeTray.ServiceAddress);
            return host;
        }

        public void Push(Boolean state, String ip)
        {
            this.state = state;
            this.ip = ip;
            lock (Subscribers)
                foreach (var subscriber in Subscribers.ToArray())
                {
                    try { subscriber.Value.CallToTray(state, ip); }
                    catch (Exception ex) { Console.WriteLine(ex); Subscribers.Remove(subscriber.Key); }
                }
        }

        public void SubscribeClient()
        {
            Console.WriteLine("SubscribeClient");
            lock (Subscribers)
                Subscribers[OperationContext.Current.SessionId] = OperationContext.Current.GetCallbackChannel<IClientCallback>();
        }

        public void UnSubscribeClient()
        {
            Console.WriteLine("UnSubscribeClient");
            lock (Subscribers)
                Subscribers.Remove(OperationContext.Current.SessionId);
        }

        public void RescanConnection()
        {
            Console.WriteLine("RescanConnection");
            OperationContext.Current.GetCallbackChannel<IClientCallback>().CallToTray(state, ip);
        }

        public Int64 Ping()
        {
            Console.WriteLine("Ping");
            return DateTime.Now.Ticks;
        }
    }
}
