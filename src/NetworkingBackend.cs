/*
 * The shared gns instance tracks listeners with their accept callbacks and open connections;
 * closing either also drops it from tracking.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

// The one place socket events are dispatched, once each fixed update: accepted connections,
// whole messages and disconnects.
public class NetworkingBackend
{
    public static readonly NetworkingBackend gns = new();

    private readonly Dictionary<TcpListener, Action<NetConnection>> listeners = new();
    private readonly List<NetConnection> connections = new();

    public void listen(TcpListener listener, Action<NetConnection> onAccept)
    {
        listener.Start();
        // Listening again on the same listener replaces its accept callback.
        listeners[listener] = onAccept;
    }

    public NetConnection connect(string host, int port)
    {
        var tcp = new TcpClient();
        // Returns before the connect completes; the pending task stays on the connection.
        var connection = new NetConnection(tcp) { connecting = tcp.ConnectAsync(host, port) };
        connections.Add(connection);
        return connection;
    }

    public void close(TcpListener listener)
    {
        listener.Stop();
        listeners.Remove(listener);
    }

    public void close(NetConnection connection)
    {
        connection.tcp.Close();
        connections.Remove(connection);
    }

    public void runCallbacks()
    {
        // Both loops walk copies, since callbacks may close listeners or connections mid-pass; the
        // ContainsKey and Contains checks skip any closed that way.
        foreach (var (listener, onAccept) in listeners.ToArray())
        {
            while (listeners.ContainsKey(listener) && listener.Pending())
            {
                var connection = new NetConnection(listener.AcceptTcpClient());
                connections.Add(connection);
                onAccept(connection);
            }
        }

        foreach (var connection in connections.ToArray())
        {
            if (!connections.Contains(connection) || connection.poll() is not { } reason) continue;
            // Closed and removed before onDisconnect runs, so the callback finds it already gone.
            close(connection);
            connection.onDisconnect?.Invoke(reason);
        }
    }
}
