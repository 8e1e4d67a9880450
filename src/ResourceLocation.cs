/// <summary>
/// Where an asset is loaded from: the Resources folder or an asset bundle.
/// </summary>
public enum ResourceLocation
{
    Resources,
    AssetBundle
}
