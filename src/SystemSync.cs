/*
 * Mirrors the world data into GameObjects parented under the game's live list object. Scene props
 * enter the data through movePropsFromSceneToSystem, which marks it dirty; the next sync then
 * destroys all tracked objects and rebuilds one per prop. Every sync also walks each player slot,
 * creating, moving or destroying that slot's object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

// Syncs the world to the rendering layer, one way: a GameObject per prop and per other active
// player, under the game's live list.
public class SystemSync
{
    private readonly World world;
    private readonly List<GameObject> propObjects = new();
    private readonly GameObject[] playerObjects = new GameObject[PlayerList.capacity];

    public SystemSync(World world)
    {
        this.world = world;
    }

    // Moves each prop placed in the scene into the world data and retires its GameObject.
    public void movePropsFromSceneToSystem(World world)
    {
        foreach (var prop in Object.FindObjectsByType<Prop>())
        {
            world.data.props.Add(new PropData
                { kind = prop.kind, position = prop.transform.position, end = prop.end, accessLevel = prop.accessLevel });
            Object.Destroy(prop.gameObject);
        }

        world.data.dirty = true;
    }

    // Drops each prop equal in kind and position to an earlier one.
    public static void removeDuplicateProps(World world)
    {
        var seen = new HashSet<(PropKind, Vector3)>();
        // HashSet.Add returns false for a pair already seen, so RemoveAll keeps the first prop of
        // each kind and position and drops later copies.
        world.data.props.RemoveAll(prop => !seen.Add((prop.kind, prop.position)));
    }

    public void sync()
    {
        if (world.resetSyncerOnNextLoad || world.data.dirty)
        {
            // Player objects are destroyed too, so the loop below recreates each shown player in
            // the same call.
            foreach (var obj in propObjects.Concat(playerObjects).Where(obj => obj != null)) Object.Destroy(obj);
            propObjects.Clear();
            Array.Clear(playerObjects);
            foreach (var prop in world.data.props) propObjects.Add(MakeObject(prop.kind.ToString(), prop.position));
            world.resetSyncerOnNextLoad = false;
            // Clearing both flags limits the rebuild to one sync per change.
            world.data.dirty = false;
        }

        for (int i = 0; i < PlayerList.capacity; i++)
        {
            var player = world.data.players.get(i);
            // Empty slots, the spectator and the local player get no object.
            bool shown = player.id != NetUid.Empty && player.id != Constants.spectatorGuid &&
                         player.id != PiperMain.p.game.playerId;
            if (shown && playerObjects[i] == null) playerObjects[i] = MakeObject($"Player {i + 1}", player.position);
            if (!shown && playerObjects[i] != null)
            {
                Object.Destroy(playerObjects[i]);
                playerObjects[i] = null;
            }

            // Position and rotation are copied on every sync, so a newly made object gets its
            // rotation in this same pass.
            if (!shown) continue;
            playerObjects[i].transform.position = player.position;
            playerObjects[i].transform.rotation = player.rotation;
        }
    }

    private static GameObject MakeObject(string name, Vector3 position)
    {
        var obj = new GameObject { name = name };
        obj.transform.parent = PiperMain.p.game.liveListObject.transform;
        obj.transform.position = position;
        return obj;
    }
}
