using UnityEngine;

/// <summary>
/// Sprites of the wearable items; an item's identifier is its index in the matching array.
/// </summary>
[CreateAssetMenu(fileName = "New skin definition", menuName = "Skin definition")]
public class SkinDefinition : ScriptableObject
{
    public Sprite[] gloveSprites;
    public Sprite[] hairColorSprites;
    public Sprite[] hairStyleSprites;
    public Sprite[] pantsSprites;
}
