/*
 * Serializable stage entry edited in the inspector, holding an integer identifier, a name, a
 * preview sprite and a definition path for each of the two mobile platforms, all read-only from
 * code. Only StageInfo can change at runtime, and only from inside the same assembly, once a
 * definition has been loaded.
 */
using UnityEngine;
using System;

#region

using UnityEngine.Serialization;

#endregion

[Serializable]
public class Stage
{
    #region Inspector

    [SerializeField] private int identifier;
    public int Identifier
    {
        get
        {
            return identifier;
        }
    }

    [SerializeField] private string name;
    public string Name
    {
        get
        {
            return name;
        }
    }

    [SerializeField] private Sprite preview;
    public Sprite Preview
    {
        get
        {
            return preview;
        }
    }

    [SerializeField] private ResourcePath androidDefinitionPath;
    public ResourcePath AndroidDefinitionPath
    {
        get
        {
            return androidDefinitionPath;
        }
    }

    [SerializeField] private ResourcePath iosDefinitionPath;
    public ResourcePath IosDefinitionPath
    {
        get
        {
            return iosDefinitionPath;
        }
    }

    /// <summary>
    /// Has no SerializeField attribute, so Unity does not save it. The stage managers fill it after
    /// a load, and StageSet.Clean sets it back to null.
    /// </summary>
    private StageInfo stageInfo;
    public StageInfo StageInfo
    {
        get
        {
            return stageInfo;
        }
        internal set
        {
            stageInfo = value;
        }
    }

    #endregion
}
