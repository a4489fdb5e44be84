// Records every action the world applies, from the world as it was when recording started.
public class ReplayRecorder
{
    private readonly ReplayData data;

    public ReplayRecorder(World world)
    {
        data = new ReplayData { world = world.save() };
    }

    // Goes on with a replay loaded from a save.
    public ReplayRecorder(ReplayData data)
    {
        this.data = data;
    }

    public void record(PlayerData[] actions) => data.ticks.Add(actions);

    // Every tick up to the world's current one has been recorded, so the replay ends at that tick.
    public byte[] appendTo(byte[] worldBytes, long tick) => data.appendTo(worldBytes);
}
