/*
 * ScriptableObject asset holding the stage list edited in the inspector. Stages hands out that
 * same list object, so changes made through it reach the asset. Clean drops every stage's loaded
 * StageInfo.
 */
using UnityEngine;
using System.Collections.Generic;

#region

using Extensions.UnityEngine.EditorUtilities;

#endregion

[CreateAssetMenu(fileName = "New stage set", menuName = "Stage set")]
public class StageSet : ScriptableObject
{
    [SerializeField] private StageInspectorList stages = new StageInspectorList();

    public int Count
    {
        get
        {
            return stages.Count;
        }
    }

    public IList<Stage> Stages
    {
        get
        {
            return stages;
        }
    }

    internal void Clean()
    {
        foreach (var stage in stages)
        {
            stage.StageInfo = null;
        }
    }

    /// <summary>
    /// A non-generic subclass, so Unity can serialize the list field.
    /// </summary>
    [System.Serializable]
    private class StageInspectorList : InspectorList<Stage> { }
}
