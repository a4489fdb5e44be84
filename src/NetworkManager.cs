using System;

// Takes the players' input to the world each tick: alone, as the host, or as a client.
public abstract class NetworkManager : IDisposable
{
    public abstract void update(World world, InputActionManager inputActionManager);

    public virtual void Dispose()
    {
    }

    // Ticks the world with these actions and hands them to the replay recorder, if one runs.
    protected static void applyTick(World world, PlayerData[] actions)
    {
        world.tick(actions);
        PiperMain.p.game.replayRecorder?.record(actions);
    }
}
