/*
 * Runs the game as a multiplayer host in this process, with a second copy started as a separate
 * dotnet process that joins it, and also as a client joining a port where nothing listens.
 * RunUntil pumps one frame at a time, checking a condition after each, until it holds or 30
 * seconds pass.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

public class NetworkTests
{
    private static int FreePort()
    {
        // Port 0 lets the operating system pick a free port, which is read back and released for
        // the game to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Waits 10 ms between frames, so the other process has time to run.
    /// </summary>
    private static bool RunUntil(Func<bool> condition)
    {
        for (var clock = Stopwatch.StartNew(); clock.Elapsed.TotalSeconds < 30; Thread.Sleep(10))
        {
            Play.Frames(1);
            if (condition()) return true;
        }

        return false;
    }

    [Fact]
    public void HostServesAJoinedCopyUntilItQuits()
    {
        int port = FreePort();
        var folder = Play.NewFolder();
        // A first plain start writes the settings, so the saved port takes effect on the hosting
        // start that follows.
        Play.Start(folder);
        PiperMain.p.settings.serverPort = port;
        PiperMain.p.settings.save();
        Play.Start(folder, "-new", "-host");
        Assert.True(Play.game.IsHostingMP());

        // B runs the example from its own folder; its cutscene moves its player.
        var folderB = Play.NewFolder();
        var b = new Process { StartInfo = new ProcessStartInfo("dotnet", new[] { typeof(Host).Assembly.Location, "-join", $"127.0.0.1:{port}", "-cutscene", "0" })
            { WorkingDirectory = folderB, RedirectStandardOutput = true, RedirectStandardInput = true } };
        var logB = new System.Text.StringBuilder();
        b.OutputDataReceived += (_, line) => { lock (logB) logB.AppendLine(line.Data); };
        b.Start();
        b.BeginOutputReadLine();
        string LogB() { lock (logB) return logB.ToString(); }
        var world = Play.game.world.data;
        // Waits until the host counts one client and two players, the joined player has been moved
        // above y 5, and the copy reports itself ready.
        Assert.True(RunUntil(() => Play.game.ConnectedClientCount() == 1 && Play.game.ActivePlayerCount() == 2 &&
                                   world.players.get(1).position.y > 5 && LogB().Contains("Client: 0 clients, 2 players, network ready True")));
        b.Kill();
        b.WaitForExit();
        int notReady = LogB().IndexOf("network ready False"), ready = LogB().IndexOf("network ready True");
        // The not-ready line must be present, with an index of at least 0, and printed before the
        // ready line.
        Assert.InRange(notReady, 0, ready);
        Assert.Contains($"127.0.0.1:{port}", File.ReadAllText(Path.Combine(folderB, "PiperData", "settings.json")));
        Assert.True(RunUntil(() => Play.game.ConnectedClientCount() == 0));

        // After going singleplayer the port no longer listens, so a connection is refused.
        Play.game.GoSingleplayerDeferred();
        Play.Frames(1);
        Assert.True(Play.game.IsSinglePlayer());
        Assert.Throws<SocketException>(() => new TcpClient().Connect(IPAddress.Loopback, port));
    }

    [Fact]
    public void JoiningWhereNothingListensLogsAndGoesOn()
    {
        // A join with nothing listening must log the failure without an exception and stay a
        // client that is not ready, where the record button throws.
        Play.Start(Play.NewFolder(), "-join", $"127.0.0.1:{FreePort()}");
        Assert.False(Play.game.isNetworkReady());
        Assert.True(RunUntil(() => Play.log.ToString().Contains("Connection to 127.0.0.1")));
        Play.Frames(2);
        Assert.DoesNotContain("Exception", Play.log.ToString());
        Assert.True(Play.game.IsClientInMP());
        Assert.False(Play.game.isNetworkReady());
        Assert.Throws<Exception>(() => Play.game.debugMenu.recordButton.Click());
    }
}
