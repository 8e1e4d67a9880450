/// <summary>
/// Hair style; the saved hair style identifier is cast to it, so values match the style sprites.
/// </summary>
public enum HairType
{
    None,
    Short,
    Long
}
