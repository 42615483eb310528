using System;
using System.ServiceModel;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using TrayApp;
using TrayApp.Properties;

/// <summary>
/// Service calls back through IClientCallback, so the binding must support duplex sessions.
/// </summary>
[ServiceContract(CallbackContract = typeof(IClientCallback))]
public interface IServiceNotify
{
    [OperationContract]
    void SubscribeClient();
    [OperationContract]
    void UnSubscribeClient();
    [OperationContract]
    void RescanConnection();
    [OperationContract]
    Int64 Ping();
}

public interface IClientCallback
{
    /// <summary>
    /// One-way, so the service does not wait for the tray to finish handling a status update.
    /// </summary>
    [OperationContract(IsOneWay = true)]
    void CallToTray(Boolean state, String ip);
}

public enum ServiceBootFlag
{
    StartBoot = 0,
    SystemStart = 1,
    AutoStart = 2,
    DemandStart = 3,
    Disabled = 4
}

public enum ServiceError
{
    Ignore = 0x00000000,
    Normal = 0x00000001,
    Severe = 0x00000002,
    Critical = 0x00000003
}

public enum ServiceType
{
    /// <summary>
    /// Driver service.
    /// </summary>
    KernelDriver = 1,
    /// <summary>
    /// Service that runs in its own process.
    /// </summary>
    Win32OwnProcess = 16
};

namespace TrayApp
{
    public enum StatusOptions
    {
        Disabled = 0,
        ConnectionOpened = 1,
        ConnectionClosed = 2
    }

    /// <summary>
    /// The notification-area icon. Keeps a duplex link to the background service, shows the state
    /// that the service pushes through CallToTray, and pings the service to notice when it is gone.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false)]
    public class WiFreeTray : IClientCallback
    {
        public const String ServiceAddress = "net.tcp://localhost:8523/ServiceNotify";

        IServiceNotify service;
        Dispatcher dispatcher;
        String ip;
        internal NotifyIcon icon;
        Timer pingTimer;
        public StatusOptions Status { get; private set; }

        [STAThread]
        static void Main()
        {
            new WiFreeTray();
            System.Windows.Forms.Application.Run();
        }

        public WiFreeTray()
        {
            dispatcher = Dispatcher.CurrentDispatcher;
            var menu = new ContextMenuStrip();
            // IxdatecStatus shows itself, or its message when no file is copied.
            menu.Items.Add("שליחת קובץ שהועתק", null, (s, e) => new IxdatecStatus());
            menu.Items.Add("סריקת החיבור מחדש", null, (s, e) => Call(service => service.RescanConnection()));
            menu.Items.Add("יציאה", null, (s, e) => Exit());
            icon = new NotifyIcon { Icon = System.Drawing.SystemIcons.Information, ContextMenuStrip = menu };
            SetStatus(StatusOptions.Disabled);
            icon.Visible = true;
            Call(service => { });
            pingTimer = new Timer { Interval = 3000 };
            pingTimer.Tick += (s, e) => Call(service => service.Ping());
            pingTimer.Start();
        }

        /// <summary>
        /// Connects and subscribes first when there is no link; a failure drops the link and
        /// disables the status until a later call connects again.
        /// </summary>
        void Call(Action<IServiceNotify> call)
        {
            try
            {
                if (service == null)
                {
                    // A new factory each time: aborting a channel can dispose the factory that made it.
                    service = DuplexChannelFactory<IServiceNotify>.CreateChannel(new InstanceContext(this),
                        new NetTcpBinding(SecurityMode.None) { SendTimeout = TimeSpan.FromSeconds(5) }, new EndpointAddress(ServiceAddress));
                    service.SubscribeClient();
                }
                call(service);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(DateTime.Now + " " + ex.GetType() + ": " + ex.Message);
                (service as ICommunicationObject)?.Abort();
                service = null;
                ip = null;
                SetStatus(StatusOptions.Disabled);
            }
        }

        public void CallToTray(Boolean state, String ip)
        {
            this.ip = ip;
            SetStatus(state ? StatusOptions.ConnectionOpened : StatusOptions.ConnectionClosed);
            var text = (state ? "החיבור נפתח: " : "החיבור נסגר: ") + ip;
            // Callbacks come on a WCF thread; the notice is a window, so it is made on the UI thread.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => NotifyW.ShowMessage(text, state ? MessageBoxImage.Information : MessageBoxImage.Error)));
        }

        void SetStatus(StatusOptions status)
        {
            Status = status;
            var text = ip == null ? status.ToString() : status + " " + ip;
            // NotifyIcon.Text takes at most 63 characters.
            icon.Text = text.Length > 63 ? text.Substring(0, 63) : text;
        }

        void Exit()
        {
            pingTimer.Stop();
            if (service != null)
                Call(service => service.UnSubscribeClient());
            icon.Visible = false;
            System.Windows.Forms.Application.Exit();
        }
    }
}
