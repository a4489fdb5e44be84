// A part of the UI that has its own skins, named "<Surface><Skin>".
public enum UiSurface
{
    Hud,
}
