using System.Collections.Generic;
using System.IO;

// The level's state and its tick. Saved as a header (magic and format version) and the data;
// load reads only that much, so anything appended after it, such as a replay, is ignored.
public class World
{
    private const int magic = 0x52505750; // "PWPR"
    public const int formatVersion = 1;

    public WorldData data = new();

    // Tells SystemSync to rebuild the rendering layer on its next sync.
    public bool resetSyncerOnNextLoad;

    public byte[] save()
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(magic);
        writer.Write(formatVersion);
        writer.Write(data.currentTick);
        writer.Write(data.goalData.endSequenceStarted);
        writer.Write(data.pipeMetres);
        writer.Write(data.availableSubstrates);
        writer.Write(data.substrateHalted);
        writer.Write(data.nextSubstrateTick);
        for (int i = 0; i < PlayerList.capacity; i++) data.players.get(i).write(writer);
        writer.Write(data.props.Count);
        foreach (var prop in data.props) prop.write(writer);
        return stream.ToArray();
    }

    // There is one format version so far, so a migrating load has nothing to convert.
    public void load(byte[] bytes, bool migrate)
    {
        var reader = new BinaryReader(new MemoryStream(bytes));
        SUtil.ReleaseAssert(reader.ReadInt32() == magic, "not a world save");
        int version = reader.ReadInt32();
        SUtil.ReleaseAssert(version == formatVersion, $"unknown world format version {version}");
        var loaded = new WorldData
        {
            currentTick = reader.ReadInt64(),
            goalData = new GoalData { endSequenceStarted = reader.ReadBoolean() },
            pipeMetres = reader.ReadInt32(),
            availableSubstrates = reader.ReadInt32(),
            substrateHalted = reader.ReadBoolean(),
            nextSubstrateTick = reader.ReadInt64(),
        };
        for (int i = 0; i < PlayerList.capacity; i++) loaded.players.set(i, PlayerData.read(reader));
        for (int n = reader.ReadInt32(); n > 0; n--) loaded.props.Add(PropData.read(reader));
        data = loaded;
    }

    // Applies the players' actions, each into its player's slot (a free one the first time), then
    // advances the tick.
    public void tick(IEnumerable<PlayerData> actions)
    {
        foreach (var action in actions)
        {
            int slot = data.players.indexOf(action.id);
            if (slot < 0) slot = data.players.indexOf(NetUid.Empty);
            if (slot >= 0) data.players.set(slot, action);
        }

        data.currentTick++;
    }
}
