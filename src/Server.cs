using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

// Hosts a game on the port in the settings: each client's latest action is applied with the
// local player's every tick, and each client is sent the world after the tick.
public class Server : NetworkManager
{
    private readonly TcpListener listener;
    private readonly Dictionary<NetConnection, PlayerData?> clients = new();

    public int connectedClientCount => clients.Count;

    public Server()
    {
        listener = new TcpListener(IPAddress.Any, PiperMain.p.settings.serverPort);
        NetworkingBackend.gns.listen(listener, connection =>
        {
            clients[connection] = null;
            Debug.Log($"Client connected from {connection.tcp.Client.RemoteEndPoint}");
            // A client's first message carries its id; the tick gives it a slot.
            connection.onMessage = bytes => clients[connection] = PlayerData.read(new BinaryReader(new MemoryStream(bytes)));
            connection.onDisconnect = reason =>
            {
                clients.Remove(connection);
                Debug.Log($"Client disconnected: {reason}");
            };
        });
        Debug.Log($"Hosting on port {PiperMain.p.settings.serverPort}");
    }

    public override void update(World world, InputActionManager inputActionManager)
    {
        applyTick(world, clients.Values.OfType<PlayerData>().Prepend(inputActionManager.localAction()).ToArray());
        var worldBytes = world.save();
        foreach (var connection in clients.Keys) connection.send(worldBytes);
    }

    public override void Dispose()
    {
        foreach (var connection in clients.Keys) NetworkingBackend.gns.close(connection);
        NetworkingBackend.gns.close(listener);
        Debug.Log("Stopped hosting");
    }
}
