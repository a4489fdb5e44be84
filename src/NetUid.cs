/*
 * Wraps a Guid so that equality, hashing and text all follow the Guid's own, and writes and reads
 * it as the 16 bytes of Guid.ToByteArray, so read undoes write.
 */
using System;
using System.IO;

// A player's id across the network and in saves, where it is written as its 16 bytes.
public struct NetUid : IEquatable<NetUid>
{
    public Guid guid;

    public static readonly NetUid Empty = default;

    public static NetUid New() => new() { guid = Guid.NewGuid() };

    public bool Equals(NetUid other) => guid == other.guid;

    public override bool Equals(object obj) => obj is NetUid other && Equals(other);

    public override int GetHashCode() => guid.GetHashCode();

    public static bool operator ==(NetUid a, NetUid b) => a.Equals(b);

    public static bool operator !=(NetUid a, NetUid b) => !a.Equals(b);

    public override string ToString() => guid.ToString();

    public void write(BinaryWriter writer) => writer.Write(guid.ToByteArray());

    /// <summary>
    /// Near the stream's end, ReadBytes returns fewer than 16 bytes, and the Guid constructor then
    /// throws.
    /// </summary>
    public static NetUid read(BinaryReader reader) => new() { guid = new Guid(reader.ReadBytes(16)) };
}
