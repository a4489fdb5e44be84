/*
 * Summarises the world's props for the log: how many of each kind, the pipes' summed straight-line
 * length from position to end, and the current tick, under the caller's label.
 */
using System.Linq;
using UnityEngine;

public static class LevelStatsLogger
{
    public static float CalculatePipeMetres(World world) => world.data.props
        .Where(prop => prop.kind == PropKind.Pipe).Sum(prop => Vector3.Distance(prop.position, prop.end));

    public static void LogStats(World world, string label)
    {
        var props = world.data.props;
        Debug.Log($"Level stats {label}: {props.Count(prop => prop.kind == PropKind.Pipe)} pipes " +
                  $"({CalculatePipeMetres(world):F1} m), {props.Count(prop => prop.kind == PropKind.Door)} doors, " +
                  $"{props.Count(prop => prop.kind == PropKind.Substrate)} substrates, tick {world.data.currentTick}");
    }
}
