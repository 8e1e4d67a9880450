/*
 * Names where an asset lives, either in Resources by name or inside an asset bundle at a URI.
 * Equality and hashing look at bundleUri only for bundle locations.
 */
using System;

[Serializable]
public class ResourcePath : ICloneable, IEquatable<ResourcePath>
{
    /// <summary>
    /// Leaves bundleUri null.
    /// </summary>
    public ResourcePath()
    {
        location = ResourceLocation.Resources;
        assetName = string.Empty;
    }

    public ResourcePath(ResourcePath other)
    {
        location = other.location;
        bundleUri = other.bundleUri;
        assetName = other.assetName;
    }

    public ResourcePath(ResourceLocation location, string assetName)
    {
        this.location = location;
        this.assetName = assetName;
    }

    public ResourcePath(ResourceLocation location, string bundleUri, string assetName)
    {
        this.location = location;
        this.bundleUri = bundleUri;
        this.assetName = assetName;
    }

    public object Clone()
    {
        // The shallow copy still gives an independent object, because the fields are an enum and
        // immutable strings.
        return MemberwiseClone();
    }

    public override bool Equals(object obj)
    {
        return obj is ResourcePath && Equals((ResourcePath)obj);
    }

    public bool Equals(ResourcePath other)
    {
        if (other == null)
            return false;
        // The uri is compared only when this path is a bundle, so two Resources paths with
        // different uris are equal.
        return location == ResourceLocation.AssetBundle ? location == other.location && bundleUri == other.bundleUri && assetName == other.assetName : location == other.location && assetName == other.assetName;
    }

    public override int GetHashCode()
    {
        // A null bundleUri, as the two-argument constructor leaves it, hashes as 0. Throws if
        // assetName is null.
        if (location == ResourceLocation.AssetBundle)
            return (bundleUri == null ? 0 : bundleUri.GetHashCode()) ^ assetName.GetHashCode();
        return assetName.GetHashCode();
    }

    public ResourceLocation location;

    public string bundleUri;

    public string assetName;
}
