/// <summary>
/// Prop kinds, saved as their integer values, so order matters.
/// </summary>
public enum PropKind
{
    Pipe,
    Door,
    Substrate,
}
