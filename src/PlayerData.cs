using System.IO;
using UnityEngine;

// A player's slot in the world, and also the action a player sends each tick: who, where, and
// which way they look.
public struct PlayerData
{
    public NetUid id;
    public Vector3 position;
    public Quaternion rotation;

    public void write(BinaryWriter writer)
    {
        id.write(writer);
        foreach (var f in new[] { position.x, position.y, position.z, rotation.x, rotation.y, rotation.z, rotation.w })
            writer.Write(f);
    }

    public static PlayerData read(BinaryReader reader) => new()
    {
        id = NetUid.read(reader),
        position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
        rotation = new Quaternion(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
    };

    public byte[] toBytes()
    {
        var stream = new MemoryStream();
        write(new BinaryWriter(stream));
        return stream.ToArray();
    }
}
