using System;
using System.Collections.Generic;
using System.IO;

// A replay: the world it starts from and the actions the world applied on each tick after it.
// Appended to a save, it ends with its offset and a magic number, so a save without one is told
// apart.
public class ReplayData
{
    private const int magic = 0x594C5052; // "RPLY"

    public byte[] world;
    public List<PlayerData[]> ticks = new();

    public static bool tryRead(byte[] bytes, out ReplayData data)
    {
        data = null;
        if (bytes.Length < 8 || BitConverter.ToInt32(bytes, bytes.Length - 4) != magic) return false;
        var reader = new BinaryReader(new MemoryStream(bytes));
        reader.BaseStream.Position = BitConverter.ToInt32(bytes, bytes.Length - 8);
        data = new ReplayData { world = reader.ReadBytes(reader.ReadInt32()) };
        for (int n = reader.ReadInt32(); n > 0; n--)
        {
            var actions = new PlayerData[reader.ReadInt32()];
            for (int i = 0; i < actions.Length; i++) actions[i] = PlayerData.read(reader);
            data.ticks.Add(actions);
        }

        return true;
    }

    public byte[] appendTo(byte[] worldBytes)
    {
        var stream = new MemoryStream();
        var writer = new BinaryWriter(stream);
        writer.Write(worldBytes);
        writer.Write(world.Length);
        writer.Write(world);
        writer.Write(ticks.Count);
        foreach (var actions in ticks)
        {
            writer.Write(actions.Length);
            foreach (var action in actions) action.write(writer);
        }

        writer.Write(worldBytes.Length);
        writer.Write(magic);
        return stream.ToArray();
    }
}
