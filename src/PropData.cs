using System.IO;
using UnityEngine;

// A prop of the level in the world data: a pipe runs from its position to its end point, and a
// door opens for players of its access level.
public struct PropData
{
    public PropKind kind;
    public Vector3 position, end;
    public int accessLevel;

    public void write(BinaryWriter writer)
    {
        writer.Write((int)kind);
        foreach (var f in new[] { position.x, position.y, position.z, end.x, end.y, end.z }) writer.Write(f);
        writer.Write(accessLevel);
    }

    public static PropData read(BinaryReader reader) => new()
    {
        kind = (PropKind)reader.ReadInt32(),
        position = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
        end = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle()),
        accessLevel = reader.ReadInt32(),
    };
}
