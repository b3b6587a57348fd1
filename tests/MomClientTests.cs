using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using MomApi;
using Xunit;

public class MomClientTests : IDisposable
{
    // The stand-in bus (stubs/Native/msbus.c, built into bin/) on a free loopback port.
    readonly Process bus_;
    readonly string param_;

    public MomClientTests()
    {
        // The first line the bus prints is read as its port. ReadLine blocks until then, so no
        // test connects before the bus is up.
        bus_ = Process.Start(new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "msbus"))
            { UseShellExecute = false, RedirectStandardOutput = true });
        param_ = "mchk://127.0.0.1:" + bus_.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        // xUnit builds a new instance for each test, so each test has its own bus. WaitForExit
        // makes sure that bus has ended before the next one starts.
        bus_.Kill();
        bus_.WaitForExit();
    }

    // A connected client whose messages are written to got as "dest|subName|text|bytes".
    static MomClient Connect(string param, BlockingCollection<string> got)
    {
        var connected = new ManualResetEventSlim();
        var c = new MomClient(false);
        // Connect returning true is not enough; the test waits for the Connected notification
        // before it subscribes or publishes.
        c.OnConnectNotifyEvent = (s, rc, reason) => { if (rc == TMsCliResultCode.Connected) connected.Set(); };
        c.OnMessageEvent = (MomClient s, ref TMsCliMessage m) =>
        {
            // The payload is copied out with Marshal.Copy while still inside the callback.
            var b = new byte[m.MessageLength];
            Marshal.Copy(m.MessageBytes, b, 0, b.Length);
            got.Add(s.GetDestName(ref m) + "|" + s.GetSubName(m) + "|" + m.Message + "|" + BitConverter.ToString(b));
        };
        Assert.True(c.Connect(param, "user", "pass"));
        Assert.True(connected.Wait(5000));
        return c;
    }

    /// <summary>
    /// The 5 s timeout turns a lost message into a failed assert instead of a hang.
    /// </summary>
    static string Take(BlockingCollection<string> got)
    {
        string s;
        Assert.True(got.TryTake(out s, 5000));
        return s;
    }

    [Fact]
    public void PublishedTextAndBytes_ReachTheSubscriber()
    {
        var got = new BlockingCollection<string>();
        var c = Connect(param_, got);
        TMsCliDestSub sub;
        TMsCliDestPub pub;
        c.Subscribe("fdp.topic.t1", "PB", TMsCliDestinationType.Topic, "0", out sub);
        c.RegPublisher("fdp.topic.t1", TMsCliDestinationType.Topic, out pub);
        c.Publish(ref pub, "PB", "hi", TMsCliDeliveryMode.NonPersistent, TMsCliAckLevel.NoAck, 0);
        c.Publish(ref pub, "PB", new byte[] { 1, 0, 255 }, TMsCliDeliveryMode.NonPersistent, TMsCliAckLevel.NoAck, 0);
        Assert.Equal("fdp.topic.t1|PB|hi|68-69", Take(got));
        Assert.Equal("fdp.topic.t1|PB|\u0001|01-00-FF", Take(got));
        c.Disconnect();
        c.Dispose();
    }

    [Fact]
    public void ConnectToABusNotRunning_ReportsConnFail()
    {
        // Binding port 0 and closing it again gives a port with nothing listening on it.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var failed = new ManualResetEventSlim();
        string reason = null;
        var c = new MomClient(false);
        c.OnConnectNotifyEvent = (s, rc, r) => { if (rc == TMsCliResultCode.ConnFail) { reason = r; failed.Set(); } };
        c.Connect("mchk://127.0.0.1:" + port, "user", "pass");
        Assert.True(failed.Wait(5000));
        Assert.Contains(port.ToString(), reason);
        // Cleared so that notifications raised later by Disconnect no longer set the event or
        // overwrite reason.
        c.OnConnectNotifyEvent = null;
        c.Disconnect();
        c.Dispose();
    }

    [Fact]
    public void Unsubscribe_StopsDelivery()
    {
        var got = new BlockingCollection<string>();
        var c = Connect(param_, got);
        TMsCliDestSub sub, marker;
        TMsCliDestPub pub, markerPub;
        // A null subName comes back as an empty second field.
        c.Subscribe("fdp.topic.t1", null, TMsCliDestinationType.Topic, "0", out sub);
        c.Subscribe("fdp.topic.t2", null, TMsCliDestinationType.Topic, "0", out marker);
        c.RegPublisher("fdp.topic.t1", TMsCliDestinationType.Topic, out pub);
        c.RegPublisher("fdp.topic.t2", TMsCliDestinationType.Topic, out markerPub);
        c.Publish(ref pub, null, "1", TMsCliDeliveryMode.NonPersistent, TMsCliAckLevel.NoAck, 0);
        Assert.Equal("fdp.topic.t1||1|31", Take(got));
        c.Unsubscribe(sub);
        c.Publish(ref pub, null, "2", TMsCliDeliveryMode.NonPersistent, TMsCliAckLevel.NoAck, 0);
        // The bus hands messages on in order, so "2" would come before the marker.
        c.Publish(ref markerPub, null, "end", TMsCliDeliveryMode.NonPersistent, TMsCliAckLevel.NoAck, 0);
        // The marker is the first message taken after "1", so "2" was never delivered.
        Assert.Equal("fdp.topic.t2||end|65-6E-64", Take(got));
        c.Disconnect();
        c.Dispose();
    }
}
