using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;

// A skin asset, from Resources/UiSkins: the stylesheets that dress one surface.
public class UiSkin : ScriptableObject
{
    public UiSurface surface;
    public List<StyleSheet> sheets = new();
}
