public class SingleplayerNetworkManager : NetworkManager
{
    private ReplayData replay;
    private int replayTick;

    public override void update(World world, InputActionManager inputActionManager)
    {
        if (replay == null)
        {
            applyTick(world, new[] { inputActionManager.localAction() });
        }
        else if (replayTick < replay.ticks.Count)
        {
            // Playback applies the recorded actions instead of live input, and stops after the last.
            world.tick(replay.ticks[replayTick++]);
        }
    }

    // Loads the replay's starting world and plays its recorded actions from there.
    public void startPlayingReplay(ReplayData data)
    {
        PiperMain.p.game.world.load(data.world, false);
        replay = data;
        replayTick = 0;
    }
}
