/// <summary>
/// HUD text sizes; GameHud adds a class only for Normal.
/// </summary>
public enum HudFontSize
{
    Normal,
    Large,
}
