/// <summary>
/// The four wearable item kinds, in the same order as SkinDefinition's sprite arrays.
/// </summary>
public enum SkinElementType
{
    Gloves,
    HairColor,
    HairStyle,
    Pants
}
