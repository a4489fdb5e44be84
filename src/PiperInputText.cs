/// <summary>
/// Display text for a bind: mouse button index, key name, otherwise Scroll.
/// </summary>
public static class PiperInputText
{
    public static string BindName(PiperInputBind bind) => bind.type switch
    {
        PiperInputType.MouseButton => $"Mouse {bind.mouseButtonIndex}",
        PiperInputType.KeyboardButton => bind.keyboardButtonCode.ToString(),
        _ => "Scroll",
    };
}
