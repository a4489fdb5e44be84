/*
 * Reads door and substrate values from the world data. IAfterWorldLoad.RunAll creates a PropLogic
 * after each load, which recomputes the highest door access level.
 */
using System;
using System.Linq;

public class PropLogic : IAfterWorldLoad
{
    // The highest access level of any door; derived, so not saved.
    public static void recalculateMaxDoorAccessLevels(World world)
    {
        // With no doors, DefaultIfEmpty supplies 0, so Max does not throw on an empty sequence.
        world.data.maxDoorAccessLevel = world.data.props.Where(prop => prop.kind == PropKind.Door)
            .Select(prop => prop.accessLevel).DefaultIfEmpty(0).Max();
    }

    public void afterWorldLoad(World world) => recalculateMaxDoorAccessLevels(world);

    public static int getAvailableSubstrates(World world) => world.data.availableSubstrates;

    public static bool IsSubstrateHalted(World world) => world.data.substrateHalted;

    // Ticks are 60 per second.
    public static long GetSecondsUntilNextSubstrate(World world) =>
        Math.Max(0, world.data.nextSubstrateTick - world.data.currentTick) / 60;
}
