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
}
