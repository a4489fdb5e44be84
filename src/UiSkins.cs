/*
 * Holds the chosen skin for each surface in a dictionary: Chosen returns null when none is set,
 * and LoadDefault finds the Resources/UiSkins asset named after the surface plus "Default", such
 * as "HudDefault"; First throws if no asset has that name.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The skin chosen for each surface; none chosen means the surface's default.
public static class UiSkins
{
    private static readonly Dictionary<UiSurface, UiSkin> chosen = new();

    public static UiSkin Chosen(UiSurface surface) => chosen.GetValueOrDefault(surface);

    public static UiSkin LoadDefault(UiSurface surface) =>
        Resources.LoadAll<UiSkin>("UiSkins").First(skin => skin.name == surface + "Default");

    public static void SetSkin(UiSurface surface, UiSkin skin) => chosen[surface] = skin;

    public static void ResetSkin(UiSurface surface) => chosen.Remove(surface);
}
