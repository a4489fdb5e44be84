/// <summary>
/// HUD aspect ratios; DisplayName shows Wide as 16:9, others 4:3.
/// </summary>
public enum HudAspect
{
    Wide,
    Standard,
}

public static class HudAspectExtensions
{
    public static string DisplayName(this HudAspect aspect) => aspect == HudAspect.Wide ? "16:9" : "4:3";
}
