using System;
using System.Linq;

// Implemented by whatever derives state from the saved world, to derive it again after a load.
public interface IAfterWorldLoad
{
    void afterWorldLoad(World world);

    static void RunAll(World world)
    {
        foreach (var type in typeof(IAfterWorldLoad).Assembly.GetTypes()
                     .Where(type => !type.IsAbstract && typeof(IAfterWorldLoad).IsAssignableFrom(type)))
            ((IAfterWorldLoad)Activator.CreateInstance(type)).afterWorldLoad(world);
    }
}
