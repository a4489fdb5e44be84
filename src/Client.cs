using UnityEngine;

// Joins a hosted game at "host[:port]": sends the local player's id and action each tick, and
// loads each world the server sends.
public class Client : NetworkManager
{
    private readonly NetConnection connection;
    private bool connected, loadedWorld;

    public Client(string address)
    {
        int colon = address.LastIndexOf(':');
        int port = colon > 0 ? int.Parse(address[(colon + 1)..]) : PiperMain.p.settings.serverPort;
        connection = NetworkingBackend.gns.connect(colon > 0 ? address[..colon] : address, port);
        connection.onConnected = () =>
        {
            connected = true;
            Debug.Log($"Connected to {address}");
        };
        connection.onDisconnect = reason =>
        {
            connected = false;
            Debug.Log($"Connection to {address} ended: {reason}");
        };
        connection.onMessage = bytes =>
        {
            var world = PiperMain.p.game.world;
            // The first world replaces the local one, so the syncer rebuilds from it.
            world.resetSyncerOnNextLoad |= !loadedWorld;
            world.load(bytes, false);
            loadedWorld = true;
        };
    }

    public bool hasLoadedWorld() => loadedWorld;

    public override void update(World world, InputActionManager inputActionManager)
    {
        if (connected) connection.send(inputActionManager.localAction().toBytes());
    }

    public override void Dispose() => NetworkingBackend.gns.close(connection);
}
