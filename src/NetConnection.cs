/*
 * Each outgoing message is preceded by its length as four bytes from BitConverter, in the
 * machine's byte order, and poll rebuilds whole messages from the bytes it reads. While the
 * connecting task is set, poll waits for it: a fault ends the connection with the inner
 * exception's message, and success clears the task and fires onConnected once. Poll then reads
 * whatever is waiting into the received buffer and hands out every complete message in order,
 * keeping a partial one for later polls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

// One TCP connection carrying length-prefixed messages, polled by NetworkingBackend.
public class NetConnection
{
    public readonly TcpClient tcp;
    public Task connecting;
    public Action onConnected;
    public Action<byte[]> onMessage;
    public Action<string> onDisconnect;
    private readonly List<byte> received = new();

    public NetConnection(TcpClient tcp)
    {
        this.tcp = tcp;
    }

    public void send(byte[] message)
    {
        try
        {
            var stream = tcp.GetStream();
            stream.Write(BitConverter.GetBytes(message.Length));
            stream.Write(message);
        }
        catch (Exception e) when (e is IOException or SocketException or InvalidOperationException)
        {
            // A closed connection is found and reported by the next poll.
        }
    }

    // Hands on each whole message that has arrived; returns why the connection ended, or null while
    // it lasts.
    public string poll()
    {
        if (connecting != null)
        {
            if (!connecting.IsCompleted) return null;
            if (connecting.IsFaulted) return connecting.Exception.InnerException.Message;
            connecting = null;
            onConnected?.Invoke();
        }

        var socket = tcp.Client;
        try
        {
            // With a zero timeout Poll never blocks; a socket that reads as ready but has no bytes
            // available has been shut by the peer.
            if (!socket.Poll(0, SelectMode.SelectRead)) return null;
            if (socket.Available == 0) return "closed by the other side";
            var chunk = new byte[socket.Available];
            // Receive may return fewer bytes than asked for, so only that many are kept.
            received.AddRange(chunk[..socket.Receive(chunk)]);
        }
        catch (SocketException e)
        {
            return e.Message;
        }

        while (received.Count >= 4)
        {
            int length = BitConverter.ToInt32(received.GetRange(0, 4).ToArray());
            // Example: with 10 bytes held and a length of 8, 12 are needed, so the message waits
            // for more bytes.
            if (received.Count < 4 + length) break;
            var message = received.GetRange(4, length).ToArray();
            received.RemoveRange(0, 4 + length);
            onMessage?.Invoke(message);
        }

        return null;
    }
}
