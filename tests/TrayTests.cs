/*
 * Runs the tray against a ServiceStub hosted in this process over net.tcp. Each test opens the
 * stub's host and starts the tray on a shared UI thread, then waits for the subscription. It then
 * pushes states from the stub or clicks menu items through the tray's SynchronizationContext, and
 * polls until the tray shows the result. Dispose ends the tray's message loop if a test left it
 * running, and aborts the host.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Threading;
using System.Windows.Forms;
using Stubs;
using TrayApp;
using Xunit;

public class TrayTests : IDisposable
{
    /// <summary>
    /// This field is replaced in ServiceGoneDisablesUntilItIsBack, so later waits read the new
    /// stub's subscribers.
    /// </summary>
    ServiceStub stub = new ServiceStub();
    ServiceHost host;
    WiFreeTray tray;
    SynchronizationContext context;
    /// <summary>
    /// Set when the tray's Application.Run returns; Dispose blocks on it.
    /// </summary>
    readonly ManualResetEvent ended = new ManualResetEvent(false);

    // Mono's Windows Forms serves one UI thread in a process, so every test's tray runs on this one.
    static readonly BlockingCollection<Action> uiJobs = new BlockingCollection<Action>();
    /// <summary>
    /// One background STA thread runs the queued jobs one after another. A job that calls
    /// Application.Run holds the queue until that loop ends, so each test's tray must exit before
    /// the next one can start.
    /// </summary>
    static TrayTests()
    {
        var ui = new Thread(() => { foreach (var job in uiJobs.GetConsumingEnumerable()) job(); }) { IsBackground = true };
        ui.SetApartmentState(ApartmentState.STA);
        ui.Start();
    }

    void OpenService()
    {
        // Host builds a new ServiceHost on each call, because an aborted host cannot be opened
        // again.
        host = stub.Host();
        host.Open();
    }

    // Runs the tray as Main does, on the UI thread, so that the test can watch it.
    void StartTray()
    {
        var ready = new ManualResetEvent(false);
        uiJobs.Add(() =>
        {
            tray = new WiFreeTray();
            // Taken on the UI thread so that Click can run menu actions there through Send.
            context = SynchronizationContext.Current;
            ready.Set();
            System.Windows.Forms.Application.Run();
            ended.Set();
        });
        // Returns once the tray is built, which may be before Application.Run starts; Send only
        // runs its work once the loop is pumping.
        ready.WaitOne();
    }

    void Click(int item)
    {
        // Send blocks until the item's click handler has finished on the UI thread.
        context.Send(_ => tray.icon.ContextMenuStrip.Items[item].PerformClick(), null);
    }

    static void WaitFor(Func<bool> condition)
    {
        // Up to 200 tries 100 ms apart, about 20 s; the assert checks the condition once more
        // after the last try.
        for (var i = 0; i < 200 && !condition(); i++)
            Thread.Sleep(100);
        Assert.True(condition());
    }

    public void Dispose()
    {
        // Item 2 is exit; WaitOne(0) only polls, so a loop that already ended is not clicked
        // again.
        if (tray != null && !ended.WaitOne(0))
            Click(2);
        ended.WaitOne();
        // Host is null when a test never opened the service.
        host?.Abort();
    }

    [Fact]
    public void StartShowsIconAndSubscribes()
    {
        OpenService();
        StartTray();
        WaitFor(() => stub.Subscribers.Count == 1);
        Assert.True(tray.icon.Visible);
        // Index 1 is the rescan item and index 2 is exit in the tests below.
        Assert.Equal(3, tray.icon.ContextMenuStrip.Items.Count);
    }

    [Fact]
    public void PushedStatusShowsWithIp()
    {
        OpenService();
        StartTray();
        WaitFor(() => stub.Subscribers.Count == 1);
        stub.Push(true, "10.0.0.7");
        // The icon text is the status name, a space, then the pushed IP.
        WaitFor(() => tray.icon.Text == "ConnectionOpened 10.0.0.7");
        stub.Push(false, "10.0.0.7");
        WaitFor(() => tray.Status == StatusOptions.ConnectionClosed);
    }

    [Fact]
    public void RescanGetsTheServiceState()
    {
        OpenService();
        // There are no subscribers yet, so this only stores the stub's state for RescanConnection
        // to answer with later.
        stub.Push(true, "10.0.0.8");
        StartTray();
        Assert.Equal(StatusOptions.Disabled, tray.Status);
        Click(1);
        WaitFor(() => tray.icon.Text == "ConnectionOpened 10.0.0.8");
    }

    [Fact]
    public void ServiceStartedLaterIsSubscribedTo()
    {
        StartTray();
        Assert.Equal(StatusOptions.Disabled, tray.Status);
        OpenService();
        WaitFor(() => stub.Subscribers.Count == 1);
    }

    [Fact]
    public void ServiceGoneDisablesUntilItIsBack()
    {
        OpenService();
        StartTray();
        WaitFor(() => stub.Subscribers.Count == 1);
        stub.Push(true, "10.0.0.7");
        WaitFor(() => tray.Status == StatusOptions.ConnectionOpened);
        // A new stub is needed because the old one still counts the old subscriber, which would
        // make the wait below pass at once.
        host.Abort();
        WaitFor(() => tray.Status == StatusOptions.Disabled);
        stub = new ServiceStub();
        OpenService();
        WaitFor(() => stub.Subscribers.Count == 1);
    }

    [Fact]
    public void ExitUnsubscribesAndEnds()
    {
        OpenService();
        StartTray();
        WaitFor(() => stub.Subscribers.Count == 1);
        Click(2);
        Assert.True(ended.WaitOne(10000));
        Assert.False(tray.icon.Visible);
        // Exit has called UnSubscribeClient before the loop ended.
        Assert.Empty(stub.Subscribers);
    }
}
