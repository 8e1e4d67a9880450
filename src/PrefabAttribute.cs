using System;

/// <summary>
/// Names the Resources prefab a Singleton is created from, and whether it survives scene loads.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false)]
public class PrefabAttribute : Attribute
{
    public readonly string Path;
    public readonly bool Persistent;

    public PrefabAttribute(string path, bool persistent)
    {
        Path = path;
        Persistent = persistent;
    }
}
