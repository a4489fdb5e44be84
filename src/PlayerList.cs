using System;

// The world's 32 player slots; an empty slot has the empty id.
public class PlayerList
{
    public const int capacity = 32;
    private readonly PlayerData[] slots = new PlayerData[capacity];

    public PlayerData get(int i) => slots[i];

    public void set(int i, PlayerData player) => slots[i] = player;

    // The slot holding this id, or -1.
    public int indexOf(NetUid id) => Array.FindIndex(slots, slot => slot.id == id);
}
