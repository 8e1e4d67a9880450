/*
 * ScriptableObject asset, creatable from the asset menu, that holds the serialized list of boxers
 * read by BoxerManager; Boxers returns the list itself, so changes made through it alter the
 * asset's data.
 */
using System;
using System.Collections.Generic;

using Extensions.UnityEngine.EditorUtilities;

using UnityEngine;

[CreateAssetMenu(fileName = "New boxer set", menuName = "Boxer set")]
public class BoxerSet : ScriptableObject {
  [Serializable]
  private class BoxerInspectorList : InspectorList<Boxer> { }

  [SerializeField]
  private BoxerInspectorList boxers = new BoxerInspectorList();

  public int Count {
    get {
      return boxers.Count;
    }
  }

  public IList<Boxer> Boxers {
    get {
      return boxers;
    }
  }
}
