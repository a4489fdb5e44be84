using System;

// Tells the live UI that the HUD settings changed.
public static class UiSettings
{
    public static event Action changed;

    public static void NotifyChanged() => changed?.Invoke();
}
