// What the primary action does.
public enum InteractionMode
{
    Build,
    Connect,
    Remove,
}
