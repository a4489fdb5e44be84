/// <summary>
/// Which source a bind reads: mouse button, key, or scroll.
/// </summary>
public enum PiperInputType
{
    MouseButton,
    KeyboardButton,
    MouseScroll,
}
