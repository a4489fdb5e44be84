using System.Collections.Generic;

// The state of the level that World saves and loads.
public class WorldData
{
    public PlayerList players = new();
    public long currentTick;
    public GoalData goalData = new();
    public int pipeMetres;
    public List<PropData> props = new();

    // The substrate state, as saved; no rule here changes it.
    public int availableSubstrates;
    public bool substrateHalted;
    public long nextSubstrateTick;

    // Derived by PropLogic after the bake and after each load; not saved.
    public int maxDoorAccessLevel;

    // Set when the rendering layer must rebuild from this data; not saved.
    public bool dirty;
}
